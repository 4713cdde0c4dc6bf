/*
 * Holds one fiParametros row and looks it up through Conexion.consultar, which takes the SELECT
 * text and a separate WHERE condition. obtener_parametro matches the fipaNombre column against the
 * fipaDescripcion property and returns a new Parametros with code, description and value, or null.
 * obtenerValorParametro matches the column against fipaNombre and returns only the trimmed value,
 * or null.
 */
using System;
using System.Data.SqlClient;
using Fichas.Datos.ConexionBD;
using System.Data;


namespace Fichas.Datos.Fichas
{
    public class Parametros
    {

        /// <summary>
        /// Each Parametros, including the one built to hold a result, creates its own Conexion in
        /// the constructor.
        /// </summary>
        public Conexion conexion;
        private int fipaCodigo_;


        public int fipaCodigo
        {
            get { return fipaCodigo_; }
            set { fipaCodigo_ = value; }
        } 
        private string fipaNombre_;

        public string fipaNombre
        {
            get { return fipaNombre_; }
            set { fipaNombre_ = value; }
        }
        private string fipaDescripcion_;

        public string fipaDescripcion
        {
            get { return fipaDescripcion_; }
            set { fipaDescripcion_ = value; }
        }
        private string fipaValor_;

        public string fipaValor
        {
            get { return fipaValor_; }
            set { fipaValor_ = value; }
        }


        public Parametros()
        {
            conexion = new Conexion();
        }
        

        public Parametros obtener_parametro()
        {
            string sql = @" SELECT fipaCodigo,fipaDescripcion,fipaValor
                               FROM fiParametros";
            // Single quotes are doubled so the name stays inside the SQL literal, for example a'b
            // becomes 'a''b'; a null property becomes an empty literal.
            string condicion = "WHERE fipaNombre='" + (fipaDescripcion ?? "").Replace("'", "''") + "'";
            DataTable dtconsulta = conexion.consultar(sql, condicion);
            Parametros parametro = new Parametros();
            if (dtconsulta.Rows.Count > 0)
            {

                // Only the first matching row is read, and fipaNombre is not copied into the
                // result.
                parametro.fipaCodigo = Convert.ToInt32(Convert.ToString(dtconsulta.Rows[0]["fipaCodigo"]).Trim());
                parametro.fipaDescripcion = Convert.ToString(dtconsulta.Rows[0]["fipaDescripcion"]).Trim();
                parametro.fipaValor = Convert.ToString(dtconsulta.Rows[0]["fipaValor"]).Trim();
                
            }
            else
            {
                // No match returns null, so callers must check before reading fipaValor.
                parametro = null;
            }

            return parametro;
        }


        public string obtenerValorParametro()
        {
            string valor = "";
            string sql = @" SELECT fipaValor
                               FROM fiParametros";
            string condicion = "WHERE fipaNombre='" + (fipaNombre ?? "").Replace("'", "''") + "'";
            DataTable dtconsulta = conexion.consultar(sql, condicion);
            Parametros parametro = new Parametros();
            if (dtconsulta.Rows.Count > 0)
            {

              valor=Convert.ToString(dtconsulta.Rows[0]["fipaValor"]).Trim();

            }
            else
            {
                valor =null;
            }

            return valor;
        }
    }
}
