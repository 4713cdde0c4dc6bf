/*
 * Loads member records from the database through Conexion.consultar, which takes the SELECT text
 * and the WHERE/ORDER text as two separate strings. The three search methods each read one input
 * property set on the instance beforehand: afafiCodigo, afafiMatricula or afafiCodigoDeReferencia.
 * Each copies only the first matching row into a new Afiliado. buscar returns null when nothing
 * matches, while the other two return a blank Afiliado with default values. sexo reads a single
 * column, and credencial_es_vigente checks a contract's expiry against a given date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Fichas.Datos.ConexionBD;

namespace Fichas.Datos.Afiliados
{
    public class Afiliado
    {
        //Atributos
        public Conexion conexion;

        /// <summary>
        /// Input key for buscar and sexo; it must be set before those calls.
        /// </summary>
        public int afafiCodigo { get; set; }
        public int afafiDepartamento { get; set; }
        public string afafiCiudad { get; set; }
        /// <summary>
        /// Read by the caller that works out age for the pediatrics limit, so it must be filled
        /// from the row.
        /// </summary>
        public DateTime afafiFechaNacimiento { get; set; }
        public int afafiSexo { get; set; }
        public DateTime afafiFechaAfiliacion { get; set; }
        /// <summary>
        /// When the column is empty, it is set to the far-future day 31/12/2999 so it still holds a
        /// date.
        /// </summary>
        public DateTime afafiFechaBaja { get; set; }
        /// <summary>
        /// Input for buscar_por_matricula; hyphens, spaces and case are ignored when matching.
        /// </summary>
        public string afafiMatricula { get; set; }
        public int afafiNroIDMatricula { get; set; }
        /// <summary>
        /// Input for buscar_por_codigoreferencia; it is matched the same way as the matricula.
        /// </summary>
        public string afafiCodigoDeReferencia { get; set; }
        public string afafiTipoAfiliado { get; set; }
        public int afafiClaseAfiliado { get; set; }
        public int afafiParentesco { get; set; }
        public int afafiTitular { get; set; }
        public string afafiEstado { get; set; }
        /// <summary>
        /// Comes from the joined adPersona row, not from afAfiliado.
        /// </summary>
        public string adperNumeroIdentificacion { get; set; }

        //Constructor
        public Afiliado()
        { conexion = new Conexion(); }


        //Metodo de buscar el afiliado por su ID
        public Afiliado buscar()
        {
            string consulta = " SELECT afAfiliado.*, adperNumeroIdentificacion" +
                                   " FROM afAfiliado, adPersona";
            // The join on adperCodigo is written here with the filter. Rows whose person has
            // adperestado 'B' are left out, so such a member is treated as not found.
            string parametros = "WHERE afafiCodigo = adperCodigo AND afafiCodigo=" + this.afafiCodigo + " AND adperestado !='B'";
            DataTable dtbAfiliado = conexion.consultar(consulta, parametros);

            Afiliado afiliado = new Afiliado();
            // When several rows match, only the first one is copied.
            if (dtbAfiliado.Rows.Count > 0)
            {
                // Configuracion del afiliado
                afiliado.afafiCodigo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigo"]).Trim());
                afiliado.afafiDepartamento = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiDepartamento"]).Trim());
                afiliado.afafiCiudad = Convert.ToString(dtbAfiliado.Rows[0]["afafiCiudad"]).Trim();
                afiliado.afafiFechaNacimiento = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaNacimiento"]).Trim());
                afiliado.afafiSexo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiSexo"]).Trim());
                afiliado.afafiFechaAfiliacion = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaAfiliacion"]).Trim());
                String fechabaja = dtbAfiliado.Rows[0]["afafiFechaBaja"].ToString().Trim();
                // An empty column would make Convert.ToDateTime throw. The substitute is read with
                // the current culture, so that culture must parse a day-first format.
                if (fechabaja == null || fechabaja == "") fechabaja = "31/12/2999";
                afiliado.afafiFechaBaja = Convert.ToDateTime(fechabaja);
                afiliado.afafiMatricula = Convert.ToString(dtbAfiliado.Rows[0]["afafiMatricula"]).Trim();
                // The column read is afafiCodigoDeRefencia, spelled as it stands, and the same
                // name is used in the search filter.
                afiliado.afafiCodigoDeReferencia = Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigoDeRefencia"]).Trim();
                afiliado.afafiTipoAfiliado = Convert.ToString(dtbAfiliado.Rows[0]["afafiTipoAfiliado"]).Trim();
                afiliado.afafiClaseAfiliado = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiClaseAfiliado"]).Trim());
                afiliado.afafiTitular = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiTitular"]).Trim());
                afiliado.afafiEstado = Convert.ToString(dtbAfiliado.Rows[0]["afafiEstado"]).Trim();
                afiliado.adperNumeroIdentificacion = Convert.ToString(dtbAfiliado.Rows[0]["adperNumeroIdentificacion"]).Trim();
            }
            else
            {
                // Not found gives null here, unlike the other two searches, so callers must check
                // before reading fields.
                afiliado = null;
            }
            

            return afiliado;
        }

        //Metodo para obtener el sexo del afiliado por su ID
        public int sexo()
        {
            // Stays 0 when no row matches, so 0 also means no member found.
            int sexo = 0;
            string consulta = " SELECT afafiSexo" +
                                   " FROM afAfiliado";
            // There is no adPersona join and no state filter here, so this method can find members
            // that buscar would not.
            string parametros = "WHERE afafiCodigo=" + this.afafiCodigo;
            DataTable dtbAfiliado = conexion.consultar(consulta, parametros);

            Afiliado afiliado = new Afiliado();
            if (dtbAfiliado.Rows.Count > 0)
            {
                // Only the first row is read.
                sexo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiSexo"]).Trim());
            }
            return sexo;
        }

        //Metodo de buscar el afiliado por su matricula
        public Afiliado buscar_por_matricula()
        {
            string consulta = " SELECT afAfiliado.*, adperNumeroIdentificacion" +
                               " FROM afAfiliado, adPersona";
            // Both sides drop hyphens and spaces and are uppercased, so "ab-12 3" and "AB123"
            // match. Single quotes are doubled before the value goes into the SQL literal.
            string parametros = "WHERE afafiCodigo = adperCodigo AND " +
                                    "UPPER(REPLACE(REPLACE(afafiMatricula,'-',''),' ',''))='" + 
                                    this.afafiMatricula.Replace("-","").Replace(" ","").ToUpper().Trim().Replace("'", "''") + "'";
            DataTable dtbAfiliado = conexion.consultar(consulta, parametros);

            Afiliado afiliado = new Afiliado();
            // On no match, the new Afiliado is returned with defaults, for example afafiCodigo 0,
            // and not null.
            if (dtbAfiliado.Rows.Count > 0)
            {
                // Configuracion del afiliado
                afiliado.afafiCodigo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigo"]).Trim());
                afiliado.afafiDepartamento = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiDepartamento"]).Trim());
                afiliado.afafiCiudad = Convert.ToString(dtbAfiliado.Rows[0]["afafiCiudad"]).Trim();
                afiliado.afafiFechaNacimiento = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaNacimiento"]).Trim());
                afiliado.afafiSexo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiSexo"]).Trim());
                afiliado.afafiFechaAfiliacion = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaAfiliacion"]).Trim());
                String fechabaja = dtbAfiliado.Rows[0]["afafiFechaBaja"].ToString().Trim();
                if (fechabaja == null || fechabaja == "") fechabaja = "31/12/2999";
                afiliado.afafiFechaBaja = Convert.ToDateTime(fechabaja);
                afiliado.afafiMatricula = Convert.ToString(dtbAfiliado.Rows[0]["afafiMatricula"]).Trim();
                afiliado.afafiCodigoDeReferencia = Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigoDeRefencia"]).Trim();
                afiliado.afafiTipoAfiliado = Convert.ToString(dtbAfiliado.Rows[0]["afafiTipoAfiliado"]).Trim();
                afiliado.afafiClaseAfiliado = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiClaseAfiliado"]).Trim());
                afiliado.afafiTitular = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiTitular"]).Trim());
                afiliado.afafiEstado = Convert.ToString(dtbAfiliado.Rows[0]["afafiEstado"]).Trim();
                afiliado.adperNumeroIdentificacion = Convert.ToString(dtbAfiliado.Rows[0]["adperNumeroIdentificacion"]).Trim();
            }

            return afiliado;
        }

        //Metodo de buscar el afiliado por su codigo de referencia
        public Afiliado buscar_por_codigoreferencia()
        {
            string consulta = " SELECT afAfiliado.*, adperNumeroIdentificacion" +
                               " FROM afAfiliado, adPersona";
            // This normalises the value the same way as the matricula search, but on the
            // afafiCodigoDeRefencia column.
            string parametros = "WHERE afafiCodigo = adperCodigo AND " +
                                    "UPPER(REPLACE(REPLACE(afafiCodigoDeRefencia,'-',''),' ',''))='" +
                                    this.afafiCodigoDeReferencia.Replace("-", "").Replace(" ", "").ToUpper().Trim().Replace("'", "''") + "'";
            DataTable dtbAfiliado = conexion.consultar(consulta, parametros);

            // As with the matricula search, a miss returns a default-filled object, not null.
            Afiliado afiliado = new Afiliado();
            if (dtbAfiliado.Rows.Count > 0)
            {
                // Configuracion del afiliado
                afiliado.afafiCodigo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigo"]).Trim());
                afiliado.afafiDepartamento = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiDepartamento"]).Trim());
                afiliado.afafiCiudad = Convert.ToString(dtbAfiliado.Rows[0]["afafiCiudad"]).Trim();
                afiliado.afafiFechaNacimiento = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaNacimiento"]).Trim());
                afiliado.afafiSexo = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiSexo"]).Trim());
                afiliado.afafiFechaAfiliacion = Convert.ToDateTime(Convert.ToString(dtbAfiliado.Rows[0]["afafiFechaAfiliacion"]).Trim());
                String fechabaja = dtbAfiliado.Rows[0]["afafiFechaBaja"].ToString().Trim();
                if (fechabaja == null || fechabaja == "") fechabaja = "31/12/2999";
                afiliado.afafiFechaBaja = Convert.ToDateTime(fechabaja);
                afiliado.afafiMatricula = Convert.ToString(dtbAfiliado.Rows[0]["afafiMatricula"]).Trim();
                afiliado.afafiCodigoDeReferencia = Convert.ToString(dtbAfiliado.Rows[0]["afafiCodigoDeRefencia"]).Trim();
                afiliado.afafiTipoAfiliado = Convert.ToString(dtbAfiliado.Rows[0]["afafiTipoAfiliado"]).Trim();
                afiliado.afafiClaseAfiliado = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiClaseAfiliado"]).Trim());
                afiliado.afafiTitular = Convert.ToInt32(Convert.ToString(dtbAfiliado.Rows[0]["afafiTitular"]).Trim());
                afiliado.afafiEstado = Convert.ToString(dtbAfiliado.Rows[0]["afafiEstado"]).Trim();
                afiliado.adperNumeroIdentificacion = Convert.ToString(dtbAfiliado.Rows[0]["adperNumeroIdentificacion"]).Trim();
            }

            return afiliado;
        }

        /// <summary>
        /// Metodo de credencial vigente
        /// - Se verifica que la fecha de vencimiento de la credencial no haya expirado
        /// - Se verifica que el afiliado no se encuentre de baja
        /// </summary>
        public bool credencial_es_vigente(int codigo, DateTime fecha)
        {
            bool credencial = false;
            // TOP 1 with the ORDER BY added below takes the contract with the highest
            // afcontCodigo, not the one with the latest expiry.
            string consulta = " SELECT TOP 1 contrato.afcontFechaVencimiento, afcontCodigo FROM afContrato contrato,afAfiliado afiliado ";
            // Both the contract and the member must have state 'A', or no row comes back and the
            // result is false.
            string parametros = " WHERE contrato.afcontAfiliado=afiliado.afafiCodigo AND afcontEstado = 'A'  AND afafiEstado = 'A' ";
            // This uses the codigo argument, not the instance's afafiCodigo.
            parametros += " AND afcontAfiliado = " + codigo.ToString();
            parametros += " ORDER BY afcontCodigo DESC";
            DataTable dtb_afcontrato = new DataTable();
            dtb_afcontrato = conexion.consultar(consulta, parametros);

            if (dtb_afcontrato.Rows.Count > 0)
            {
                 DateTime fecha_vencimiento = Convert.ToDateTime(Convert.ToString(dtb_afcontrato.Rows[0]["afcontFechaVencimiento"]).Trim());
                 // The check is inclusive and counts time of day: a fecha equal to the expiry
                 // instant passes, but one tick later fails.
                 if (fecha <= fecha_vencimiento) return true;
            }
            // False when no active contract row exists or when the date is past the expiry.
            return credencial;
        }
    }
}
