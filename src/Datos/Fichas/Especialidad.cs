/*
 * Data object for specialties stored in fiEspecialidad. Both queries only see rows whose
 * fiespEstado is 'A' and fiespWeb is 'S'. listar returns every such row ordered by description,
 * and buscar returns the one matching the current fiespCodigo. Both map each column into new
 * instances with trimmed text, and both return null rather than an empty list or object when
 * nothing matches. Every instance builds its own Conexion, so listar creates one per row it
 * returns.
 */
namespace Fichas.Datos.Fichas
{
    using global::Fichas.Datos.ConexionBD;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class Especialidad
    {
        /// <summary>
        /// Owned by this instance. Since only consultar is used, listar and buscar may each run
        /// repeatedly on it.
        /// </summary>
        public Conexion conexion;
        private int _fiespCodigo;
        private string _fiespDescripcion;
        private string _fiespEstado;
        private string _fiespWeb;
        private string _fiespBiometrico;

        public int fiespCodigo
        {
            get
            {
                return this._fiespCodigo;
            }
            set
            {
                this._fiespCodigo = value;
            }
        }

        public string fiespDescripcion
        {
            get
            {
                return this._fiespDescripcion;
            }
            set
            {
                this._fiespDescripcion = value;
            }
        }

        public string fiespEstado
        {
            get
            {
                return this._fiespEstado;
            }
            set
            {
                this._fiespEstado = value;
            }
        }

        public string fiespWeb
        {
            get
            {
                return this._fiespWeb;
            }
            set
            {
                this._fiespWeb = value;
            }
        }

        public string fiespBiometrico
        {
            get
            {
                return this._fiespBiometrico;
            }
            set
            {
                this._fiespBiometrico = value;
            }
        }

        public Especialidad()
        {
            this.conexion = new Conexion();
        }

        /// <summary>
        /// Callers must check for null: no matching rows yields null, never an empty list.
        /// </summary>
        public List<Especialidad> listar()
        {
            List<Especialidad> list = new List<Especialidad>();
            // The ORDER BY travels inside the condition string, so it lands after the filter once
            // consultar joins query and condition with a space.
            DataTable dataTable = this.conexion.consultar(@" SELECT*
                               FROM fiEspecialidad ", "WHERE fiespEstado='A' AND fiespWeb='S' ORDER BY fiespDescripcion");
            if (dataTable.Rows.Count > 0)
            {
                // Rows keep the description order set by the query, and the list mirrors it one
                // object per row.
                for (int index = 0; index < dataTable.Rows.Count; ++index)
                {
                    Especialidad especialidad = new Especialidad();
                    // Parsing goes through trimmed text, so a NULL code becomes "" and throws
                    // FormatException.
                    especialidad.fiespCodigo = Convert.ToInt32(Convert.ToString(dataTable.Rows[index]["fiespCodigo"]).Trim());
                    especialidad.fiespDescripcion = Convert.ToString(dataTable.Rows[index]["fiespDescripcion"]).Trim();
                    especialidad.fiespEstado = Convert.ToString(dataTable.Rows[index]["fiespEstado"]).Trim();
                    especialidad.fiespWeb = Convert.ToString(dataTable.Rows[index]["fiespWeb"]).Trim();
                    // A NULL biometric flag, like any NULL text column here, becomes an empty
                    // string.
                    especialidad.fiespBiometrico = Convert.ToString(dataTable.Rows[index]["fiespBiometrico"]).Trim();
                    list.Add(especialidad);
                }
            }
            else
                list = null;
            return list;
        }

        /// <summary>
        /// Uses the same filter as listar, so an inactive or non-web specialty returns null exactly
        /// like a missing code.
        /// </summary>
        public Especialidad buscar()
        {
            Especialidad especialidad = new Especialidad();
            string strQuery = @" SELECT*
                               FROM fiEspecialidad ";
            // With fiespCodigo 7 the condition ends in "AND fiespCodigo=7".
            string strWhere = "WHERE fiespEstado='A' AND fiespWeb='S' AND fiespCodigo=" + this.fiespCodigo;
            DataTable dataTable = this.conexion.consultar(strQuery, strWhere);
            // Only the first matching row is mapped.
            if (dataTable.Rows.Count > 0)
            {
                especialidad.fiespCodigo = Convert.ToInt32(Convert.ToString(dataTable.Rows[0]["fiespCodigo"]).Trim());
                especialidad.fiespDescripcion = Convert.ToString(dataTable.Rows[0]["fiespDescripcion"]).Trim();
                especialidad.fiespEstado = Convert.ToString(dataTable.Rows[0]["fiespEstado"]).Trim();
                especialidad.fiespWeb = Convert.ToString(dataTable.Rows[0]["fiespWeb"]).Trim();
                especialidad.fiespBiometrico = Convert.ToString(dataTable.Rows[0]["fiespBiometrico"]).Trim();
            }
            else
                especialidad = null;
            return especialidad;
        }
    }
}
