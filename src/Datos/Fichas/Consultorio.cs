/*
 * Data object for a consultorio row. buscar queries fiConsultorio by the current ficonCodigo
 * through this instance's Conexion. It returns a newly built, filled Consultorio, or null when no
 * row matches. Every instance, including the one buscar creates for its result, opens its own
 * Conexion from configuration.
 */
namespace Fichas.Datos.Fichas
{
    using global::Fichas.Datos.ConexionBD;
    using System;
    using System.Data;

    public class Consultorio
    {
        /// <summary>
        /// Created per instance. Because buscar only goes through consultar, which closes without
        /// disposing, buscar can be called more than once on the same object.
        /// </summary>
        public Conexion conexion;
        private int _ficonCodigo;
        private string _ficonDescripcion;
        private string _ficonDireccion;
        private string _ficonTelf;
        private string _ficonLugar;
        private string _ficonEst;

        public int ficonCodigo
        {
            get
            {
                return this._ficonCodigo;
            }
            set
            {
                this._ficonCodigo = value;
            }
        }

        public string ficonDescripcion
        {
            get
            {
                return this._ficonDescripcion;
            }
            set
            {
                this._ficonDescripcion = value;
            }
        }

        public string ficonDireccion
        {
            get
            {
                return this._ficonDireccion;
            }
            set
            {
                this._ficonDireccion = value;
            }
        }

        public string ficonTelf
        {
            get
            {
                return this._ficonTelf;
            }
            set
            {
                this._ficonTelf = value;
            }
        }

        public string ficonLugar
        {
            get
            {
                return this._ficonLugar;
            }
            set
            {
                this._ficonLugar = value;
            }
        }

        public string ficonEst
        {
            get
            {
                return this._ficonEst;
            }
            set
            {
                this._ficonEst = value;
            }
        }

        public Consultorio()
        {
            this.conexion = new Conexion();
        }

        public Consultorio buscar()
        {
            // Results go into a fresh instance, so this object's own fields stay as they were;
            // callers must use the return value.
            Consultorio consultorio = new Consultorio();
            string strQuery = @" SELECT*
                               FROM fiConsultorio ";
            // The int code is concatenated directly, giving for example "WHERE ficonCodigo=12",
            // which consultar appends to the query after a space.
            string strWhere = "WHERE ficonCodigo=" + this.ficonCodigo;
            DataTable dataTable = this.conexion.consultar(strQuery, strWhere);
            // If several rows match, only the first is read.
            if (dataTable.Rows.Count > 0)
            {
                // The value is converted through text before parsing, so a database NULL becomes
                // "" and Convert.ToInt32 throws FormatException.
                consultorio.ficonCodigo = Convert.ToInt32(Convert.ToString(dataTable.Rows[0]["ficonCodigo"]).Trim());
                // Text columns that are NULL become empty strings, and padded values are trimmed.
                consultorio.ficonDescripcion = Convert.ToString(dataTable.Rows[0]["ficonDescripcion"]).Trim();
                consultorio.ficonDireccion = Convert.ToString(dataTable.Rows[0]["ficonDireccion"]).Trim();
                consultorio.ficonTelf = Convert.ToString(dataTable.Rows[0]["ficonTelf"]).Trim();
                consultorio.ficonLugar = Convert.ToString(dataTable.Rows[0]["ficonLugar"]).Trim();
                consultorio.ficonEst = Convert.ToString(dataTable.Rows[0]["ficonEst"]).Trim();
            }
            else
            {
                consultorio = null;
            }
            return consultorio;
        }
    }
}
