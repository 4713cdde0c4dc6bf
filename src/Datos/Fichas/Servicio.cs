/*
 * Maps three tables used for booking fichas: Servicio inserts a row into fiServicio, Horario reads
 * doctor schedules from fiHorario, and Bloqueo reads blocks on a doctor's date from fiBloqueo.
 * Each class holds its own Conexion, created in its constructor, and builds SQL text by
 * concatenating its property values. String values have their single quotes doubled, and numbers
 * go in unquoted. Lookups read a DataTable from conexion.consultar and copy its columns into a
 * newly created object, so the caller sets the key properties first and gets back a new object, a
 * list, or null.
 */
using Fichas.Datos.ConexionBD;
using System;
using System.Collections.Generic;
using System.Data;

namespace Fichas.Datos.Fichas
{
    /// <summary>
    /// Holds the values of one fiServicio row; insertar is its only database call, and it never
    /// sends fiserCodigo.
    /// </summary>
    public class Servicio
    {
        public Conexion conexion;
             private int _fiserCodigo;
             private int _fiserCodTitular;
             private int _fiserCodPaciente;
             private int _fiserMedico;
             private DateTime _fiserFecha;
             private DateTime _fhr;
             private string _usr;
             public int fiserCodigo { get => _fiserCodigo; set => _fiserCodigo = value; }
             public int fiserCodTitular { get => _fiserCodTitular; set => _fiserCodTitular = value; }
             public int fiserCodPaciente { get => _fiserCodPaciente; set => _fiserCodPaciente = value; }
             public int fiserMedico { get => _fiserMedico; set => _fiserMedico = value; }
             public DateTime fiserFecha { get => _fiserFecha; set => _fiserFecha = value; }
             public DateTime fhr { get => _fhr; set => _fhr = value; }
             public string usr { get => _usr; set => _usr = value; }

             public Servicio()
            {
                conexion = new Conexion();
            }

             /// <summary>
             /// Builds the VALUES text in the same order as Columnas, so a column added to one
             /// string must go at the same position in the other. The result is whatever
             /// conexion.insertar returns, converted with Convert.ToInt32.
             /// </summary>
             public int insertar()
             {
                 int Res = 0;
                 string Tabla = "fiServicio";
                 string Columnas = "fiserCodTitular, fiserCodPaciente,fiserMedico, fiserFecha, fhr,usr";

                 // Integer codes are appended bare; each quoted value opens its quote at the end
                 // of one line and closes it at the start of the next.
                 string Valores = "" + fiserCodTitular;
            Valores += "," + fiserCodPaciente;
            Valores += "," + fiserMedico;
            // Dates are sent as quoted text, with the year, month and day run together, then a
            // space and the 24-hour time.
            Valores += ",'" + fiserFecha.ToString("yyyMMdd HH:mm:ss");
            Valores += "','" + fhr.ToString("yyyMMdd HH:mm:ss");
            // A null usr is stored as an empty string, and each single quote is doubled, so a'b is
            // sent as 'a''b'.
            Valores += "','" + (usr ?? "").Replace("'", "''");
                 Valores += "'";

                 Res = Convert.ToInt32(conexion.insertar(Tabla, Columnas, Valores));

                 return Res;
             }
    }
    /// <summary>
    /// Describes one schedule slot of a doctor in a consulting room; room, doctor, day, insured
    /// type and turno together are the filter buscar uses to find a row.
    /// </summary>
    public class Horario
    {
        public Conexion conexion;        
             private int _fihoCodigoConsultorio;
             private int _fihoCodigoMedico;
             private int _fihoDia;
             private int _fihoTurno;
             private TimeSpan _fihoHoraI;
             private TimeSpan _fihoHoraF;
             private int _fihoCupo;
             private int _fihoCupoAd;
             private int _fihoDiasAntesIni;
             private TimeSpan _fihoHoraIniFichas;
             private int _fihoDiasAntesFin;
             private string _fihoTipoAsegurado;
             private TimeSpan _fihoHoraFinFichas;
             public int fihoCodigoConsultorio { get => _fihoCodigoConsultorio; set => _fihoCodigoConsultorio = value; }
             public int fihoCodigoMedico { get => _fihoCodigoMedico; set => _fihoCodigoMedico = value; }
             public int fihoDia { get => _fihoDia; set => _fihoDia = value; }
             public int fihoTurno { get => _fihoTurno; set => _fihoTurno = value; }
             public TimeSpan fihoHoraI { get => _fihoHoraI; set => _fihoHoraI = value; }
             public TimeSpan fihoHoraF { get => _fihoHoraF; set => _fihoHoraF = value; }
             public int fihoCupo { get => _fihoCupo; set => _fihoCupo = value; }
             public int fihoCupoAd { get => _fihoCupoAd; set => _fihoCupoAd = value; }
             public int fihoDiasAntesIni { get => _fihoDiasAntesIni; set => _fihoDiasAntesIni = value; }
             public TimeSpan fihoHoraIniFichas { get => _fihoHoraIniFichas; set => _fihoHoraIniFichas = value; }
             public int fihoDiasAntesFin { get => _fihoDiasAntesFin; set => _fihoDiasAntesFin = value; }
             public string fihoTipoAsegurado { get => _fihoTipoAsegurado; set => _fihoTipoAsegurado = value; }
             public TimeSpan fihoHoraFinFichas { get => _fihoHoraFinFichas; set => _fihoHoraFinFichas = value; }

             public Horario()
            {
                conexion = new Conexion();
            }

             /// <summary>
             /// Returns the schedules of active doctors (fimeEstado 'A') of one specialty for one
             /// insured type, ordered by day, turno and start time. It returns null rather than an
             /// empty list when no row matches, so callers must test for null before iterating.
             /// </summary>
             public List<Horario> obtener_horarios_por_especialidad(int codigo_especailidad, string tipohorario)
             {
                 List<Horario> lstHorarios = new List<Horario>();

                 string Tablas = @" SELECT h.fihoCodigoConsultorio, h.fihoCodigoMedico,h.fihoDia,h.fihoTurno,h.fihoHoraI, 
                                        h.fihoHoraF,h.fihoCupo,h.fihoCupoAd,h.fihoDiasAntesIni,h.fihoHoraIniFichas,
                                        h.fihoDiasAntesFin,h.fihoHoraFinFichas, h.fihoTipoAsegurado
                                   FROM  fiHorario h INNER JOIN fiMedico m ON h.fihoCodigoMedico=m.fimeCodigo";
                 // The specialty code is an int and goes in unquoted; tipohorario is quoted with
                 // its single quotes doubled, and a null is treated as an empty string.
                 string Condiciones = " WHERE m.fimeEspecialidad=" + codigo_especailidad +
                     " AND h.fihoTipoAsegurado= '" + (tipohorario ?? "").Replace("'", "''") + "' AND m.fimeEstado='A'";

                 // ORDER BY is carried inside the condition text, so it stays after the WHERE
                 // filters.
                 Condiciones += " ORDER BY h.fihoDia,h.fihoTurno,h.fihoHoraI";
                 DataTable dtbl = conexion.consultar(Tablas, Condiciones);
                 if (dtbl.Rows.Count > 0)
                 {
                     for (int i = 0; i < dtbl.Rows.Count; i++)
                     {
                         Horario horario = new Horario();
                         horario.fihoCodigoConsultorio = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoCodigoConsultorio"]).Trim());
                         horario.fihoCodigoMedico = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoCodigoMedico"]).Trim());
                         horario.fihoDia = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoDia"]).Trim());
                         horario.fihoTurno = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoTurno"]).Trim());
                         // Time columns are read as text, parsed with Convert.ToDateTime and
                         // reduced to TimeOfDay, so 08:30:00 becomes a TimeSpan of 8 hours 30
                         // minutes. Text that cannot be parsed throws FormatException.
                         horario.fihoHoraI = Convert.ToDateTime(Convert.ToString(dtbl.Rows[i]["fihoHoraI"]).Trim()).TimeOfDay;
                         horario.fihoHoraF = Convert.ToDateTime(Convert.ToString(dtbl.Rows[i]["fihoHoraF"]).Trim()).TimeOfDay;
                         horario.fihoCupo = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoCupo"]).Trim());
                         horario.fihoCupoAd = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoCupoAd"]).Trim());
                         horario.fihoDiasAntesIni = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoDiasAntesIni"]).Trim());
                         horario.fihoHoraIniFichas = Convert.ToDateTime(Convert.ToString(dtbl.Rows[i]["fihoHoraIniFichas"]).Trim()).TimeOfDay;
                         horario.fihoDiasAntesFin = Convert.ToInt32(Convert.ToString(dtbl.Rows[i]["fihoDiasAntesFin"]).Trim());
                         horario.fihoHoraFinFichas = Convert.ToDateTime(Convert.ToString(dtbl.Rows[i]["fihoHoraFinFichas"]).Trim()).TimeOfDay;
                         horario.fihoTipoAsegurado = Convert.ToString(dtbl.Rows[i]["fihoTipoAsegurado"]).Trim();

                         lstHorarios.Add(horario);
                     }
                 }
                 else
                 {
                     lstHorarios = null;
                 }

                 return lstHorarios;

             }
             /// <summary>
             /// Looks up the slot matching the five key properties set on this instance and returns
             /// a new Horario with every column copied, or null when none matches. Only the first
             /// row is read.
             /// </summary>
             public Horario buscar()
             {
                 Horario horario = new Horario();
                 string Tablas = @" SELECT *
                                   FROM fiHorario ";
                 string Condiciones = "WHERE fihoCodigoConsultorio = " + fihoCodigoConsultorio +
                                      " AND fihoCodigoMedico = " + fihoCodigoMedico +
                                      " AND fihoDia = " + fihoDia +
                                      " AND fihoTipoAsegurado = '" + (fihoTipoAsegurado ?? "").Replace("'", "''") +
                                      "' AND fihoTurno = " + fihoTurno;

                 DataTable Res = conexion.consultar(Tablas, Condiciones);
                 if (Res.Rows.Count > 0)
                 {
                     horario.fihoCodigoConsultorio = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoCodigoConsultorio"]).Trim());
                     horario.fihoCodigoMedico = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoCodigoMedico"]).Trim());
                     horario.fihoDia = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoDia"]).Trim());
                     horario.fihoTurno = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoTurno"]).Trim());
                     horario.fihoHoraI = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fihoHoraI"]).Trim()).TimeOfDay;
                     horario.fihoHoraF = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fihoHoraF"]).Trim()).TimeOfDay;
                     horario.fihoCupo = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoCupo"]).Trim());
                     horario.fihoCupoAd = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoCupoAd"]).Trim());
                     horario.fihoDiasAntesIni = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoDiasAntesIni"]).Trim());
                     horario.fihoHoraIniFichas = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fihoHoraIniFichas"]).Trim()).TimeOfDay;
                     horario.fihoDiasAntesFin = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fihoDiasAntesFin"]).Trim());
                     horario.fihoHoraFinFichas = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fihoHoraFinFichas"]).Trim()).TimeOfDay;
                     horario.fihoTipoAsegurado = Convert.ToString(Res.Rows[0]["fihoTipoAsegurado"]).Trim();
                 }
                 else
                 {
                     horario = null;
                 }
                 return horario;
             }
    }
    /// <summary>
    /// Represents a block of fichas on a doctor's date and time range; both lookups use the same
    /// filter and read only the first matching row.
    /// </summary>
    public class Bloqueo
    {
        public Conexion conexion;      
             private int _fibloCodigo;
             private int _fibloMedico;
             private DateTime _fibloFecha;
             private TimeSpan _fibloHoraInicio;
             private TimeSpan _fibloHorafin;
             private int _fibloCantidadFichas;
             private string _fibloObservacion;
             public int fibloCodigo { get => _fibloCodigo; set => _fibloCodigo = value; }
             public int fibloMedico { get => _fibloMedico; set => _fibloMedico = value; }
             public DateTime fibloFecha { get => _fibloFecha; set => _fibloFecha = value; }
             public TimeSpan fibloHoraInicio { get => _fibloHoraInicio; set => _fibloHoraInicio = value; }
             public TimeSpan fibloHorafin { get => _fibloHorafin; set => _fibloHorafin = value; }
             public int fibloCantidadFichas { get => _fibloCantidadFichas; set => _fibloCantidadFichas = value; }
             public string fibloObservacion { get => _fibloObservacion; set => _fibloObservacion = value; }

             public Bloqueo()
            {
                conexion = new Conexion();
            }
             /// <summary>
             /// Finds a block for fibloMedico on the calendar day of fibloFecha whose start time or
             /// end time equals this instance's; one of the two matching is enough. Returns a new
             /// Bloqueo, or null when nothing matches.
             /// </summary>
             public Bloqueo buscarpormedicofecha()
             {
                 Bloqueo bloqueo = new Bloqueo();
                 string Tablas = @" SELECT *
                               FROM fiBloqueo";
                 // The date is sent as yyyyMMdd and both sides go through CONVERT(DATE, ...), so
                 // any time part is dropped. TimeSpan values are quoted in their default text
                 // form, so 8 hours 30 minutes is sent as '08:30:00'.
                 string Condiciones = @"WHERE fibloMedico = " + fibloMedico
                                        + " AND CONVERT(DATE, fibloFecha)=CONVERT(date, '" + fibloFecha.ToString("yyyyMMdd") + "') AND (fibloHoraInicio = '" + fibloHoraInicio
                                        + "' OR fibloHorafin = '" + fibloHorafin + "')";

                 DataTable Res = conexion.consultar(Tablas, Condiciones);
                 if (Res.Rows.Count > 0)
                 {
                     bloqueo.fibloCodigo = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fibloCodigo"]).Trim());
                     bloqueo.fibloMedico = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fibloMedico"]).Trim());
                     bloqueo.fibloFecha = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fibloFecha"]).Trim());
                     bloqueo.fibloHoraInicio = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fibloHoraInicio"]).Trim()).TimeOfDay;
                     bloqueo.fibloHorafin = Convert.ToDateTime(Convert.ToString(Res.Rows[0]["fibloHorafin"]).Trim()).TimeOfDay;
                     bloqueo.fibloCantidadFichas = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fibloCantidadFichas"]).Trim());
                     // Unlike the other columns, the observation is not trimmed, and a NULL
                     // becomes an empty string.
                     bloqueo.fibloObservacion = Convert.ToString(Res.Rows[0]["fibloObservacion"]);
                 }
                 else
                 {
                     bloqueo = null;
                 }
                 return bloqueo;
             }
             /// <summary>
             /// Returns the blocked count from the first row that matches the same filter as
             /// buscarpormedicofecha, or 0 when no row matches. A result of 0 therefore does not
             /// tell "no block" apart from a block of zero fichas.
             /// </summary>
             public int cantidadfichasbloqueadas()
             {
                     int res = 0;
                     // TOP 1 without ORDER BY leaves the choice of row to the database when
                     // several blocks match.
                     string Tablas = @" SELECT TOP 1 fibloCantidadFichas
                               FROM fiBloqueo";
                     string Condiciones = @"WHERE fibloMedico = " + fibloMedico
                                            + " AND CONVERT(DATE, fibloFecha)=CONVERT(date, '" + fibloFecha.ToString("yyyyMMdd") + "') AND (fibloHoraInicio = '" + fibloHoraInicio
                                            + "' OR fibloHorafin = '" + fibloHorafin + "')";

                     DataTable Res = conexion.consultar(Tablas, Condiciones);
                     if (Res.Rows.Count > 0)
                     {
                         res = Convert.ToInt32(Convert.ToString(Res.Rows[0]["fibloCantidadFichas"]).Trim());
                     }
                     else
                     {
                         res = 0;
                     }
                     return res;
             }
    }
}
