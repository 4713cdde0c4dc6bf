/*
 * Looks up one row of adPersona by its numeric code and copies its columns into a new Persona,
 * trimming every text value. The caller sets adperCodigo on an instance, calls buscar, and gets
 * back a separate object or null. The instance used for the search is not filled in.
 */
using System;
using Fichas.Datos.ConexionBD;
using System.Data;

namespace Fichas.Datos.Administracion
{
    public class Persona
    {
        /// <summary>
        /// Created in the constructor, so every Persona carries its own Conexion, including the one
        /// that buscar returns.
        /// </summary>
        public Conexion conexion;    
             private int _adperCodigo;
             private string _adperCodigoAlternativo;
             private string _adperNombre;
             private string _adperNombreCompleto;
             private string _adperApellidoMaterno;
             private string _adperApellidoPaterno;
             private string _adperEstado;
             public int adperCodigo { get => _adperCodigo; set => _adperCodigo = value; }
             public string adperCodigoAlternativo { get => _adperCodigoAlternativo; set => _adperCodigoAlternativo = value; }
             public string adperNombre { get => _adperNombre; set => _adperNombre = value; }
             public string adperNombreCompleto { get => _adperNombreCompleto; set => _adperNombreCompleto = value; }
             public string adperApellidoMaterno { get => _adperApellidoMaterno; set => _adperApellidoMaterno = value; }
             public string adperApellidoPaterno { get => _adperApellidoPaterno; set => _adperApellidoPaterno = value; }
             public string adperEstado { get => _adperEstado; set => _adperEstado = value; }
             public Persona()
                
            {
                conexion = new Conexion();
            }


             public Persona buscar()
             {
                 string Tablas = @" SELECT adperCodigo,adperCodigoAlternativo,adperNombre,adperNombreCompleto,adperApellidoMaterno,adperApellidoPaterno,adperEstado
                               FROM adPersona ";
                 // adperCodigo is an int, so it goes into the SQL without quotes; a code of 15
                 // gives WHERE adperCodigo=15.
                 string Condiciones = "WHERE adperCodigo=" + adperCodigo;
                 DataTable Res = conexion.consultar(Tablas, Condiciones); 
                 Persona per = new Persona();
                 // Only the first row is read, and any further rows are ignored.
                 if (Res.Rows.Count > 0)
                 {
                     // Convert.ToString turns a database NULL into an empty string, and
                     // Convert.ToInt32 then throws FormatException instead of giving zero.
                     per.adperCodigo = Convert.ToInt32(Convert.ToString(Res.Rows[0]["adperCodigo"]).Trim());
                     per.adperCodigoAlternativo = Convert.ToString(Res.Rows[0]["adperCodigoAlternativo"]).Trim();
                     per.adperNombre = Convert.ToString(Res.Rows[0]["adperNombre"]).Trim();
                     per.adperNombreCompleto = Convert.ToString(Res.Rows[0]["adperNombreCompleto"]).Trim();
                     per.adperApellidoMaterno = Convert.ToString(Res.Rows[0]["adperApellidoMaterno"]).Trim();
                     per.adperApellidoPaterno = Convert.ToString(Res.Rows[0]["adperApellidoPaterno"]).Trim();
                     per.adperEstado = Convert.ToString(Res.Rows[0]["adperEstado"]).Trim();
                  

                 }
                 else
                 {
                     // A null result is how a missing person is reported, so callers must check
                     // for it.
                     per = null;
                 }
                 return per;
             }
    }
}
