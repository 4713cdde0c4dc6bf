/*
 * Data object for doctors in fiMedico. buscar looks up the current fimeCodigo among rows whose
 * fimeEstado is 'A', and returns a new filled Medico or null. buscar never sets usr or fhr, so a
 * returned object keeps their defaults: null and DateTime.MinValue.
 */
namespace Fichas.Datos.Fichas
{
    using global::Fichas.Datos.ConexionBD;
    using System;
    using System.Data;

    public class Medico
    {
        public Conexion conexion;
        private int _fimeCodigo;
        private string _fimeRegMedico;
        private string _fimeEstado;
        private string _fimeHorLibre;
        private string _fimeAtencion;
        private int _fimeEspecialidad;
        private string _usr;
        /// <summary>
        /// Left at DateTime.MinValue unless a caller assigns it; buscar does not read it from the
        /// row.
        /// </summary>
        private DateTime _fhr;

        public DateTime fhr
        {
            get
            {
                return this._fhr;
            }
            set
            {
                this._fhr = value;
            }
        }

        public int fimeCodigo
        {
            get
            {
                return this._fimeCodigo;
            }
            set
            {
                this._fimeCodigo = value;
            }
        }

        public string fimeRegMedico
        {
            get
            {
                return this._fimeRegMedico;
            }
            set
            {
                this._fimeRegMedico = value;
            }
        }

        public string fimeEstado
        {
            get
            {
                return this._fimeEstado;
            }
            set
            {
                this._fimeEstado = value;
            }
        }

        public string fimeHorLibre
        {
            get
            {
                return this._fimeHorLibre;
            }
            set
            {
                this._fimeHorLibre = value;
            }
        }

        public string fimeAtencion
        {
            get
            {
                return this._fimeAtencion;
            }
            set
            {
                this._fimeAtencion = value;
            }
        }

        public int fimeEspecialidad
        {
            get
            {
                return this._fimeEspecialidad;
            }
            set
            {
                this._fimeEspecialidad = value;
            }
        }

        public string usr
        {
            get
            {
                return this._usr;
            }
            set
            {
                this._usr = value;
            }
        }

        public Medico()
        {
            this.conexion = new Conexion();
        }

        /// <summary>
        /// Reads this object's fimeCodigo and leaves its other fields untouched; the data comes
        /// back in the returned instance.
        /// </summary>
        public Medico buscar()
        {
            Medico medico = new Medico();
            // No trailing space is needed after the table name, because consultar inserts one
            // before the condition, giving "FROM fiMedico WHERE ...".
            string strQuery = @" SELECT*
                               FROM fiMedico";
            // For fimeCodigo 15 the condition becomes "WHERE fimeEstado='A'  AND fimeCodigo=15".
            // An inactive doctor yields null just like a missing one.
            string strWhere = "WHERE fimeEstado='A'  AND fimeCodigo=" + this.fimeCodigo;
            DataTable dataTable = this.conexion.consultar(strQuery, strWhere);
            // If several rows match, only the first is read.
            if (dataTable.Rows.Count > 0)
            {
                // The code and the specialty below are parsed from trimmed text, so a NULL in
                // either becomes "" and throws FormatException.
                medico.fimeCodigo = Convert.ToInt32(Convert.ToString(dataTable.Rows[0]["fimeCodigo"]).Trim());
                medico.fimeRegMedico = Convert.ToString(dataTable.Rows[0]["fimeRegMedico"]).Trim();
                medico.fimeEstado = Convert.ToString(dataTable.Rows[0]["fimeEstado"]).Trim();
                medico.fimeHorLibre = Convert.ToString(dataTable.Rows[0]["fimeHorLibre"]).Trim();
                medico.fimeAtencion = Convert.ToString(dataTable.Rows[0]["fimeAtencion"]).Trim();
                // Kept as an int code, not a loaded Especialidad object.
                medico.fimeEspecialidad = Convert.ToInt32(Convert.ToString(dataTable.Rows[0]["fimeEspecialidad"]).Trim());
            }
            else
            {
                medico = null;
            }
            return medico;
        }
    }
}
