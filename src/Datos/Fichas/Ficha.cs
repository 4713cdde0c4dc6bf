/*
 * Maps a fiFicha row onto properties and runs the SQL that counts, looks up and inserts such rows
 * through its own Conexion. Each query is split into a select-and-joins text and a where text that
 * are passed to conexion.consultar, and the first row of the returned DataTable is read. The day
 * counts read fifiFecha, and insertar reads every field, from the same instance, so callers such
 * as CFicha must set them first. Lookups that return a Ficha build a fresh instance and give null
 * when no row comes back or a value fails to convert.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using Fichas.Datos.ConexionBD;

namespace Fichas.Datos.Fichas
{
    /// <summary>
    /// Clase que se usa el Datos.
    /// </summary>
    public class Ficha
    {
        /// <summary>
        /// Created in the constructor, so every Ficha carries its own Conexion, including the
        /// temporary ones built inside the lookup methods.
        /// </summary>
        public Conexion conexion; //Clase de conexion con la base de datos

        #region Atributos
        private int _fifiCodigo;
        public int fifiCodigo
        {
            set
            {
                _fifiCodigo = value;
            }
            get { return _fifiCodigo; }
        }

        private int _fifiServicio;
        public int fifiServicio
        {
            set
            {
                _fifiServicio = value;
            }
            get { return _fifiServicio; }
        }

        /// <summary>
        /// The three day counts read only its date part, as yyyyMMdd; insertar writes it with its
        /// time; among the lookups only ultimaFechaFicha fills it.
        /// </summary>
        private DateTime _fifiFecha;
        public DateTime fifiFecha
        {
            set
            {
                _fifiFecha = value;
            }
            get { return _fifiFecha; }
        }

        private int _fifiConsultorio;
        public int fifiConsultorio
        {
            set
            {
                _fifiConsultorio = value;
            }
            get { return _fifiConsultorio; }
        }

        /// <summary>
        /// Before the day counts, CFicha fills this from DateTime.DayOfWeek cast to int, so the
        /// values run from 0 for Sunday to 6 for Saturday.
        /// </summary>
        private int _fifiDia;
        public int fifiDia
        {
            set
            {
                _fifiDia = value;
            }
            get { return _fifiDia; }
        }

        private int _fifiTurno;
        public int fifiTurno
        {
            set
            {
                _fifiTurno = value;
            }
            get { return _fifiTurno; }
        }

        /// <summary>
        /// Lookups fill it from the time-of-day part of the stored value, and insertar writes it as
        /// TimeSpan's default text, e.g. 08:30:00.
        /// </summary>
        private TimeSpan _fifiHoraPre;
        public TimeSpan fifiHoraPre
        {
            set
            {
                _fifiHoraPre = value;
            }
            get { return _fifiHoraPre; }
        }

        private TimeSpan _fifiHoraAt;
        public TimeSpan fifiHoraAt
        {
            set
            {
                _fifiHoraAt = value;
            }
            get { return _fifiHoraAt; }
        }

        private string _fifiEstado;
        public string fifiEstado
        {
            set
            {
                _fifiEstado = value;
            }
            get { return _fifiEstado; }
        }

        private string _fifiIntExt;
        public string fifiIntExt
        {
            set
            {
                _fifiIntExt = value;
            }
            get { return _fifiIntExt; }
        }

        /// <summary>
        /// insertar writes this number inside quotes, and the two last-ficha lookups fill it with
        /// the MAX over their matching rows.
        /// </summary>
        private int _fifiNroFicha;
        public int fifiNroFicha
        {
            set
            {
                _fifiNroFicha = value;
            }
            get { return _fifiNroFicha; }
        }

        /// <summary>
        /// insertar stores this in the usr column; the web count method counts only rows whose usr
        /// is 'web'.
        /// </summary>
        private string _usr;
        public string usr
        {
            set
            {
                _usr = value;
            }
            get { return _usr; }
        }

        private DateTime _fhr;
        public DateTime fhr
        {
            set
            {
                _fhr = value;
            }
            get { return _fhr; }
        }
        #endregion

        /// <summary>
        /// constructor de la clase
        /// </summary>
        public Ficha()
        {
            // Each instance gets a new Conexion here, so none of the query methods needs a
            // connection passed in.
            conexion = new Conexion();//se crea una istancia de la clase conexion
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por una determinada asegurado en una determinada fecha
        /// </summary>
        /// <param name="codigo_asegurado">codigo del paciente</param>
        /// <returns></returns>
        public int cantidad_fichas_asegurado_hoy(int codigo_paciente)
        {
            // Counts the non-'B' fichas on services whose fiserCodPaciente equals codigo_paciente
            // and whose fiserFecha falls on the calendar day of this.fifiFecha. Set fifiFecha
            // first, because an unset one stays at DateTime.MinValue.
            int cantidad = 0;
            string tablas = " SELECT COUNT( ficha.fifiCodigo)AS cantidad "
                           + " FROM fiFicha ficha"
                           + " inner join fiServicio servicio "
                           + " ON ficha.fifiServicio=servicio.fiserCodigo"
                           + " INNER JOIN afAfiliado afiliado "
                           + " ON afiliado.afafiCodigo=servicio.fiserCodPaciente";
            // fifiFecha is written as yyyyMMdd, eight digits with no separators, which SQL Server
            // reads as a date under any language setting. Both sides are cut to DATE, so the time
            // of day is ignored. The afAfiliado inner join also drops services whose patient code
            // has no afAfiliado row.
            string valores = " WHERE"
                           + " servicio.fiserCodPaciente=" + codigo_paciente
                           + " AND ficha.fifiEstado<>'B' AND "
                           + " CONVERT(DATE, servicio.fiserFecha)=CONVERT(date, '" +
                            this.fifiFecha.ToString("yyyyMMdd") + "')";
            DataTable dt = new DataTable();
            dt = conexion.consultar(tablas, valores);
            // COUNT without GROUP BY returns one row even when nothing matches, with the value 0.
            // The value goes through string and Trim before Convert.ToInt32.
            if (dt.Rows.Count > 0)
            {
                cantidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["cantidad"]).Trim());
            }
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por una determinada asegurado en una determinada fecha
        /// </summary>
        /// <param name="codigo_asegurado">codigo del paciente</param>
        /// <returns></returns>
        public int cantidad_fichas_beneficiario_hoy(int codigo_paciente)
        {
            int cantidad = 0;
            string tablas = " SELECT COUNT( ficha.fifiCodigo) AS cantidad"
                           + " FROM fiFicha ficha inner join fiServicio servicio"
                           + " on ficha.fifiServicio=servicio.fiserCodigo"
                           + " INNER JOIN afAfiliado afiliado"
                           + " on afiliado.afafiCodigo=servicio.fiserCodPaciente";
            // Same count as cantidad_fichas_asegurado_hoy, except that it matches
            // servicio.fiserCodTitular. It therefore totals the fichas of every service registered
            // under that titular code on that day, whoever the patient is.
            string valores = " WHERE"
                           + " servicio.fiserCodTitular=" + codigo_paciente
                           + " AND ficha.fifiEstado<>'B' "
                           + " AND "
                           + " CONVERT(DATE, servicio.fiserFecha)=CONVERT(date, '" +
                            this.fifiFecha.ToString("yyyyMMdd") + "')";
            DataTable dt = new DataTable();
            dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                cantidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["cantidad"]).Trim());
            }
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por una determinada asegurado en una determinada fecha
        /// </summary>
        /// <param name="codigo_asegurado">codigo del paciente</param>
        /// <returns></returns>
        public int cantidad_fichas_beneficiario_hoy_por_medico(int codigo_aegurado, int codigo_medico)
        {
            int cantidad = 0;
            string tablas = " SELECT COUNT(ficha.fifiCodigo) as cantidad "
                           + " FROM fiFicha ficha inner join fiServicio servicio"
                           + " on ficha.fifiServicio=servicio.fiserCodigo"
                           + " INNER JOIN afAfiliado afiliado"
                           + " on afiliado.afafiCodigo=servicio.fiserCodPaciente";
            // Filters on fiserCodPaciente, as the asegurado count does, and also on fiserMedico.
            // It counts that patient's non-'B' fichas with one doctor on the day of
            // this.fifiFecha.
            string valores = " WHERE"
                           + " servicio.fiserCodPaciente=" + codigo_aegurado
                           + " AND servicio.fiserMedico= " + codigo_medico
                           + " AND ficha.fifiEstado<>'B' "
                           + " AND "
                           + " CONVERT(DATE, servicio.fiserFecha)=CONVERT(date, '" +
                            this.fifiFecha.ToString("yyyyMMdd") + "')";
            DataTable dt = new DataTable();
            dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                cantidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["cantidad"]).Trim());
            }
            return cantidad;
        }

        /// <summary>
        /// duplica las comillas simples de un texto que se inserta en una sentencia
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        private static string escapar_comillas(string valor)
        {
            // Doubles each single quote so the text can sit inside a quoted SQL literal, e.g. a'b
            // becomes a''b. A null passes through, and once concatenated it adds nothing between
            // the quotes.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Métodos que me permite insertar una ficha solicitada en la base de datos
        /// retorna el codigo de la ficha insertada
        /// </summary>
        /// <returns></returns>
        public int insertar()
        {
            int codigo = 0;
            string tabla = "fiFicha";
            // Twelve columns. The value list built below must keep exactly this order and count.
            // Dates, times and text are quoted, and the numbers are bare except fifiNroFicha,
            // which is also quoted.
            string campos = " fifiServicio , fifiFecha,fifiConsultorio,"
                                   + " fifiDia, fifiTurno,fifiHoraPre ,fifiHoraAt,fifiEstado,fifiIntExt,fifiNroFicha,usr,fhr";
            // Each piece that ends with an open quote is closed at the start of the next piece,
            // and the final closing quote is appended separately after fhr.
            string valores = this.fifiServicio
                            + ",'" + this.fifiFecha.ToString("yyyMMdd HH:mm:ss")
                            + "'," + this.fifiConsultorio
                            + "," + this.fifiDia
                            + "," + this.fifiTurno
                            + ",'" + this.fifiHoraPre.ToString();
            valores += "','" + this.fifiHoraAt.ToString();
            valores += "','" + escapar_comillas(this.fifiEstado)
                                + "','" + escapar_comillas(this.fifiIntExt)
                                + "','" + this.fifiNroFicha
                                + "','" + escapar_comillas(this.usr)
                                + "','" + this.fhr.ToString("yyyMMdd HH:mm:ss");
            valores += "'";
            // Whatever conexion.insertar returns is passed through Convert.ToInt32 and becomes the
            // result, which CFicha.insertar hands back to its own caller.
            codigo = Convert.ToInt32(conexion.insertar(tabla, campos, valores));
            return codigo;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicidas por un medico un determinada fecha
        /// </summary>
        /// <returns></returns>
        public int cantidad_fichas_solicitadas_medico_especialidad_web(int medico, int especialidad, int dia, int turno, DateTime fecha_ini, DateTime fecha_fin)
        {
            // Counts the non-'B' fichas for one doctor and specialty on a given weekday number and
            // turno, made with usr 'web', whose date lies in an inclusive range.
            int cantidad = 0;
            string tablas = " SELECT COUNT(*) as cantidad"
                             + " FROM fiServicio servicio "
                             + " INNER JOIN fiFicha ficha  "
                             + " ON servicio.fiserCodigo=ficha.fifiServicio"
                             + " INNER JOIN fiMedico medico"
                             + " ON servicio.fiserMedico=medico.fimeCodigo"
                             + " INNER JOIN fiEspecialidad especialidad"
                             + " ON medico.fimeEspecialidad=especialidad.fiespCodigo";
            // Style 120 turns fifiFecha into yyyy-MM-dd text, and the bounds use the same layout.
            // BETWEEN therefore compares strings that sort like dates, includes both end days and
            // ignores every time of day.
            string valores = " WHERE "
                             + " medico.fimeCodigo=" + medico
                             + " AND especialidad.fiespCodigo=" + especialidad
                             + " AND ficha.fifiDia=" + dia
                             + " AND ficha.fifiEstado<>'B'"
                             + " AND ficha.fifiTurno=" + turno
                             + " AND ficha.usr='web'"
                             + " AND CONVERT(VARCHAR(10), ficha.fifiFecha, 120) BETWEEN '" + fecha_ini.ToString("yyyy-MM-dd") + "' AND '" + fecha_fin.ToString("yyyy-MM-dd") + "'";
            DataTable dt = new DataTable();
            dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                cantidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["cantidad"]).Trim());
            }
            return cantidad;
        }
		
		 /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicidas por un medico un determinada fecha
        /// </summary>
        /// <returns></returns>
        public int cantidad_fichas_solicitadas_medico_especialidad_seguromedico(int medico, int especialidad, int dia, int turno, DateTime fecha)
        {
            int cantidad = 0;
            string tablas = " SELECT COUNT(*) as cantidad"
                             + " FROM fiServicio servicio "
                             + " INNER JOIN fiFicha ficha"
                             + " ON servicio.fiserCodigo=ficha.fifiServicio "
                             + " INNER JOIN fiMedico medico"
                             + " ON servicio.fiserMedico=medico.fimeCodigo "
                             + " INNER JOIN fiEspecialidad especialidad"
                             + " ON medico.fimeEspecialidad=especialidad.fiespCodigo"
                             + " FROM fiFicha ficha inner join fiServicio servicio"
                             + " on ficha.fifiCodigo=servicio.fiserCodigo"
                             + " INNER JOIN afAfiliado afiliado"
                             + " on afiliado.afafiCodigo=servicio.fiserCodPaciente";
            string valores = " WHERE "
                           + " medico.fimeCodigo=" + medico
                           + " AND especialidad.fiespCodigo=" + especialidad
                           + " AND ficha.fifiDia=" + dia
                           + " AND ficha.fifiEstado<>'B'"
                           + " AND ficha.fifiTurno=" + turno ///si la ficha es por tuno no importa ela hora
                           + " AND CONVERT(DATE,ficha.fifiFecha)='" + fecha.ToString("yyyyMMdd") + "'"
                           + "  AND CONVERT(DATE,servicio.fiserFecha)='" + fecha.ToString("yyyyMMdd") + "'"
                           + " AND ficha.usr!='web'";
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicidas por un medico un determinada fecha
        /// </summary>
        /// <returns></returns>
        public int cantidad_fichas_solicitadas_medico_especialidad_sistema(int medico, int especialidad, int dia, int turno, DateTime fecha_ini, DateTime fecha_fin)
        {
            // Uses the same filters as the web count but without the usr condition, so it counts
            // fichas from every origin in the inclusive date range, web ones included.
            int cantidad = 0;
            string tablas = " SELECT COUNT(*) AS cantidad"
                             + " FROM fiServicio servicio "
                             + " INNER JOIN fiFicha ficha"
                             + " ON servicio.fiserCodigo=ficha.fifiServicio "
                             + " INNER JOIN fiMedico medico"
                             + " ON servicio.fiserMedico=medico.fimeCodigo "
                             + " INNER JOIN fiEspecialidad especialidad"
                             + " ON medico.fimeEspecialidad=especialidad.fiespCodigo";
            string valores = " WHERE"
                             + " medico.fimeCodigo=" + medico
                             + " AND especialidad.fiespCodigo=" + especialidad
                             + " AND ficha.fifiDia=" + dia
                             + " AND ficha.fifiEstado<>'B'"
                             + " AND ficha.fifiTurno=" + turno
                             + " AND CONVERT(VARCHAR(10), ficha.fifiFecha, 120) BETWEEN '" + fecha_ini.ToString("yyyy-MM-dd") + "' AND '" + fecha_fin.ToString("yyyy-MM-dd") + "' ";

            DataTable dt = new DataTable();
            dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                cantidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["cantidad"]).Trim());
            }
            return cantidad;
        }

        /// <summary>
        /// metodo que busca la ultima ficha solicitada para una fecha, un medico y una especialidad en sistema
        /// de atencion medica
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="especialidad"></param>
        /// <param name="dia"></param>
        /// <param name="turno"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public Ficha ultima_ficha_solicitada_medico_espcialidad_sistema(int medico, int especialidad, int dia, int turno, DateTime fecha_inicio, DateTime fecha_fin)
        {
            // Returns one Ficha holding the highest fifiNroFicha and the highest fifiHoraPre among
            // the matching rows over the date range; the two MAX values are taken separately.
            // CFicha.generar_horapresentacion adds one slot length to fifiHoraPre, or uses the
            // start hour when this method returns null.
            Ficha ficha = new Ficha();
            string tablas = "SELECT MAX(ficha.fifiNroFicha) as fifiNroFicha"
                            + " ,MAX(fifiHoraPre) as fifiHoraPre"
                            + " FROM fiServicio servicio"
                            + " INNER JOIN fiFicha ficha"
                            + " ON servicio.fiserCodigo=ficha.fifiServicio"
                            + " INNER JOIN fiMedico medico"
                            + " ON servicio.fiserMedico=medico.fimeCodigo"
                            + " INNER JOIN fiEspecialidad especialidad"
                            + " ON medico.fimeEspecialidad=especialidad.fiespCodigo";
            string valores = " WHERE "
                                + " medico.fimeCodigo=" + medico
                                + " AND especialidad.fiespCodigo= " + especialidad
                                + " AND ficha.fifiDia= " + dia
                                + " AND fifiTurno= " + turno + ""
                                + " AND fifiEstado<>'B' "
                                + " AND CONVERT(VARCHAR(10), ficha.fifiFecha, 120) BETWEEN '" + fecha_inicio.ToString("yyyy-MM-dd") + "' AND '" + fecha_fin.ToString("yyyy-MM-dd")+"' ";
            DataTable dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                // An aggregate without GROUP BY returns one row of NULLs when nothing matches.
                // Convert.ToString turns DBNull into an empty string, Convert.ToInt32 then throws
                // FormatException, and the catch turns that into null. So an empty match yields
                // null through this path, not through the else.
                try
                {
                    ficha.fifiNroFicha = Convert.ToInt32(Convert.ToString(dt.Rows[0]["fifiNroFicha"]).Trim());
                    // The stored value's text is parsed as a DateTime with the current culture,
                    // and only its TimeOfDay is kept, e.g. 08:30:00 gives a TimeSpan of 8 h 30
                    // min.
                    ficha.fifiHoraPre = Convert.ToDateTime(Convert.ToString(dt.Rows[0]["fifiHoraPre"]).Trim()).TimeOfDay;
                }
                catch
                {
                    ficha = null;
                }
            }
            else
            {
                ficha = null;
            }
            return ficha;
        }

        /// <summary>
        /// metodo que busca la ultima ficha solicitada para una fecha, un medico y una especialidad
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="especialidad"></param>
        /// <param name="dia"></param>
        /// <param name="turno"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public Ficha ultima_ficha_solicitada(int medico, int especialidad, int dia, int turno, DateTime fecha_solicitud)
        {
            // Same as the range version but for a single day, matched by equality on yyyy-MM-dd
            // text. CFicha.generar_nro_ficha uses fifiNroFicha + 1 as the next number, or 1 when
            // this method returns null.
            Ficha ficha = new Ficha();
            string tablas = "SELECT MAX(ficha.fifiNroFicha) as fifiNroFicha"
                            + " ,MAX(fifiHoraPre) as fifiHoraPre"
                            + " FROM fiServicio servicio"
                            + " INNER JOIN fiFicha ficha"
                            + " ON servicio.fiserCodigo=ficha.fifiServicio"
                            + " INNER JOIN fiMedico medico"
                            + " ON servicio.fiserMedico=medico.fimeCodigo"
                            + " INNER JOIN fiEspecialidad especialidad"
                            + " ON medico.fimeEspecialidad=especialidad.fiespCodigo";
            string valores = " WHERE "
                                + " medico.fimeCodigo=" + medico
                                + " AND especialidad.fiespCodigo= " + especialidad
                                + " AND ficha.fifiDia= " + dia
                                + " AND fifiTurno= " + turno + ""
                                + " AND fifiEstado<>'B' "
                                + " AND CONVERT(VARCHAR(10), ficha.fifiFecha, 120) = '" + fecha_solicitud.ToString("yyyy-MM-dd") + "'";
            DataTable dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                try
                {
                    ficha.fifiNroFicha = Convert.ToInt32(Convert.ToString(dt.Rows[0]["fifiNroFicha"]).Trim());
                    ficha.fifiHoraPre = Convert.ToDateTime(Convert.ToString(dt.Rows[0]["fifiHoraPre"]).Trim()).TimeOfDay;
                }
                catch
                {
                    ficha = null;
                }
            }
            else
            {
                ficha = null;
            }
            return ficha;
        }

        /// <summary>
        /// metodo que retorna la ultima ficha por cod. paciente
        /// </summary>
        /// <param name="cod_paciente"></param>
        /// <returns></returns>
        public Ficha ultimaFechaFicha(int cod_paciente)
        {
            // Picks the patient's non-'B' ficha with the latest fifiFecha across all doctors and
            // keeps only fifiNroFicha, fifiFecha, fifiHoraPre and fifiEstado; the other properties
            // keep their defaults. Rows tied on fifiFecha come back in no set order, and the joins
            // drop fichas whose doctor or specialty has no row.
            Ficha ficha = new Ficha();
                        
            string tablas = "SELECT TOP 1 ficha.*  FROM fiServicio servicio "                                                      
                            +" INNER JOIN fiFicha ficha  "
                            +" ON servicio.fiserCodigo = ficha.fifiServicio"
                            +" INNER JOIN fiMedico medico"
                            +" ON servicio.fiserMedico = medico.fimeCodigo"
                            +" INNER JOIN fiEspecialidad especialidad"
                            +" ON medico.fimeEspecialidad = especialidad.fiespCodigo";
            // The ORDER BY sits at the end of the where text, so it relies on consultar placing
            // valores after tablas.
            string valores = " WHERE fifiEstado<>'B' "
                           + " AND servicio.fiserCodPaciente = " + cod_paciente
						   + " ORDER BY fifiFecha DESC";
            DataTable dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                try
                {
                    ficha.fifiNroFicha = Convert.ToInt32(Convert.ToString(dt.Rows[0]["fifiNroFicha"]).Trim());
                    // Keeps the full date and time. CFicha.obtenerUltimaFechaFicha returns this
                    // value, or a fixed fallback date when this method returns null.
                    ficha.fifiFecha = Convert.ToDateTime(Convert.ToString(dt.Rows[0]["fifiFecha"]).Trim());
                    ficha.fifiHoraPre = Convert.ToDateTime(Convert.ToString(dt.Rows[0]["fifiHoraPre"]).Trim()).TimeOfDay;
                    ficha.fifiEstado = Convert.ToString(dt.Rows[0]["fifiEstado"]).Trim();
                }
                catch
                {
                    ficha = null;
                }
            }
            else
            {
                ficha = null;
            }
       
            return ficha;
        }


        /// <summary>
        /// metodo que retorna la ultima especialidad de la ultima ficha solicitada
        /// </summary>
        /// <param name="cod_paciente"></param>
        /// <returns></returns>
        public int ultimaEspecialidadFicha(int cod_paciente)
        {
            // Orders by fifiCodigo rather than fifiFecha, so "last" here means the highest ficha
            // code. That ficha may differ from the latest-dated one that ultimaFechaFicha chooses.
            int cod_especialidad;
            string tablas = "SELECT TOP 1 fimeEspecialidad  FROM fiServicio servicio "                                                      
                            +" INNER JOIN fiFicha ficha  "
                            +" ON servicio.fiserCodigo = ficha.fifiServicio"
                            +" INNER JOIN fiMedico medico ON servicio.fiserMedico = medico.fimeCodigo";
            string valores = " WHERE fifiEstado<>'B' "
                           + " AND servicio.fiserCodPaciente = " + cod_paciente
						   + " ORDER BY fifiCodigo DESC";
            DataTable dt = conexion.consultar(tablas, valores);
            if (dt.Rows.Count > 0)
            {
                try
                {
                    cod_especialidad = Convert.ToInt32(Convert.ToString(dt.Rows[0]["fimeEspecialidad"]).Trim());
                }
                catch
                {
                    // 0 means no result, both when the patient has no non-'B' ficha and when the
                    // value cannot be converted.
                    cod_especialidad = 0;
                }
            }
            else
            {
                cod_especialidad = 0;
            }
       
            return cod_especialidad;
        }
    }
}
