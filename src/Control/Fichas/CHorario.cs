/*
 * Decides whether, and how many, fichas can be issued for a schedule, both for the web channel and
 * for the system. buscar and obtener_horarios_por_especialidad fill the held Horario and delegate
 * to its data methods. The slot methods combine the schedule's cupo and cupoAd with blocked counts
 * from CBloqueo and requested counts from CFicha. The web figure is first cut to a parameter
 * percentage and then capped by the system figure. The window methods read the internet
 * schedule-type parameters to build either a window relative to the schedule's day or one on
 * today's date; parameters and counts are fetched again on each call.
 */
using System;
using System.Collections.Generic;
using Fichas.Datos.Fichas;
using Fichas.Control.Tools;


namespace Fichas.Control.Fichas
{
    public class CHorario
    {

        /// <summary>
        /// Shared between calls: buscar replaces it with the lookup result, so a later call sets
        /// its fields on that returned object, and a null result makes the next call throw.
        /// </summary>
        public Horario horario;

        public CHorario()
        {
            horario = new Horario();
        }


        /// <summary>
        /// Only fihoDia is copied into the held Horario; the specialty code and schedule type go to
        /// the data method as arguments, and its list replaces the empty one created above.
        /// </summary>
        public List<Horario> obtener_horarios_por_especialidad(int codigo_especailidad,int dia,string tipohorario)
        {
            List<Horario> horarios = new List<Horario>();
            horario.fihoDia = dia;
            horarios = horario.obtener_horarios_por_especialidad(codigo_especailidad,tipohorario);
            return horarios;
        }

        public Horario buscar(int consultorio, int medico, int dia, int turno, string tipo)
        {
            horario.fihoCodigoConsultorio = consultorio;
            horario.fihoCodigoMedico = medico;
            horario.fihoDia = dia;
            horario.fihoTurno = turno;
            // Any tipo other than "E" after trimming is searched as "A"; a null tipo throws at
            // Trim.
            if (tipo.Trim() == "E")
                horario.fihoTipoAsegurado = "E";
            else
                horario.fihoTipoAsegurado = "A";
            horario = horario.buscar();

            return horario;


        }

        /// <summary>
        /// Web quota: (cupo + cupoAd - blocked) times the internet percentage parameter, truncated.
        /// Example: cupo 20, cupoAd 5, 3 blocked and a parameter of "40" give 22 * 0.40 = 8.8,
        /// returned as 8.
        /// </summary>
        public int cupos_horario_web(Horario horario_,int cantidadCuposBloqueados)
        {
            Parametros parametros = new Parametros();
            CParametros cparametros = new CParametros();
            parametros = cparametros.obtener_parametro(VariablesEstaticas.PORCENTAJEFICHASINTERNET);
            decimal porcentaje = decimal.Parse(parametros.fipaValor);
            int cantidadfichastoatal = 0;
            int cupo = horario_.fihoCupo;
            int cupoad = horario_.fihoCupoAd;
            

            // Math.Truncate rounds toward zero, so a negative base such as -3 at 50 percent gives
            // -1.5 and then -1, not -2.
            cantidadfichastoatal = Convert.ToInt32(Math.Truncate(((cupo+cupoad-cantidadCuposBloqueados) * (porcentaje/100))));

            return cantidadfichastoatal;

        }

        public int cupos_horario_sistema(Horario horario_)
        {
            int cantidadfichastoatal = 0;
            int cupo = horario_.fihoCupo;
            int cupoad = horario_.fihoCupoAd;
            
            cantidadfichastoatal = cupo+cupoad;

            return cantidadfichastoatal;

        }

        /// <summary>
        /// Web availability is the web quota minus the web requests for the date, capped by the
        /// system availability. Example: a web quota of 8 with 5 web requests gives 3; if the
        /// system has only 2 left, 2 is returned.
        /// </summary>
        public int cupos_disponibles_horario_web(Horario horario_, int codigo_especialidad, DateTime fecha_solicitud)
        {
            int cantidadfichastoatal = 0;
            Ficha ficha = new Ficha();
            CFicha cficha = new CFicha();
            CBloqueo cBloqueo = new CBloqueo();
            int cantidadFichasBloqueadas = cBloqueo.cantidadFichasBloqueadas(horario_.fihoCodigoMedico, fecha_solicitud, horario_.fihoHoraI, horario_.fihoHoraF);
            int cantidadfichassolicitadas = cficha.cantidad_fichas_solicidas_por_medicoespecialidad_web(horario_.fihoCodigoMedico, codigo_especialidad, horario_.fihoDia, horario_.fihoTurno, fecha_solicitud, fecha_solicitud);

            cantidadfichastoatal = cupos_horario_web(horario_,cantidadFichasBloqueadas) - cantidadfichassolicitadas;
            // The system availability is computed independently, re-querying blocked fichas, and
            // used only as an upper bound.
            int cantidadfichastoataldos = cupos_disponibles_horario_sistema(horario_, codigo_especialidad, fecha_solicitud);

            if (cantidadfichastoataldos < cantidadfichastoatal)
                cantidadfichastoatal = cantidadfichastoataldos;

            return cantidadfichastoatal;

        }


        /// <summary>
        /// Full capacity minus blocked and already-requested fichas, which can be zero or negative
        /// when overbooked. Example: cupo 20 + cupoAd 5 - 3 blocked - 10 requested = 12.
        /// </summary>
        public int cupos_disponibles_horario_sistema(Horario horario_, int codigo_especialidad, DateTime fecha_solicitud)
        {
            int cantidadfichastoatal = 0;
            Ficha ficha = new Ficha();
            CFicha cficha = new CFicha();
            CBloqueo cBloqueo = new CBloqueo();
            int cantidadfichassolicitadas = cficha.cantidad_fichas_solicidas_por_medicoespecialidad_sistema(horario_.fihoCodigoMedico, codigo_especialidad, horario_.fihoDia, horario_.fihoTurno, fecha_solicitud, fecha_solicitud);
            int cantidadFichasBloqueadas = cBloqueo.cantidadFichasBloqueadas(horario_.fihoCodigoMedico, fecha_solicitud, horario_.fihoHoraI, horario_.fihoHoraF);
            cantidadfichastoatal = cupos_horario_sistema(horario_)-cantidadFichasBloqueadas - cantidadfichassolicitadas;

            return cantidadfichastoatal;

        }

        /// <summary>
        /// True only when the current time lies inside the schedule's issue window; in the
        /// non-NORMAL mode the requested date must also fall on the schedule's weekday.
        /// </summary>
        public bool horario_cumple_fechahora_solicitud_fichas_normal(Horario horario_,DateTime fecha_solicitud)
        {
            bool retorno = false;
            DateTime fecha_actual = DateTime.Now;
            DateTime fecha_hora_inicio_fichas_horario = obtener_horario_fechahora_inicio_solicitud(horario_, fecha_solicitud);
            DateTime fecha_hora_fin_fichas_horario = obtener_horario_fechahora_fin_solicitud(horario_, fecha_solicitud);
            Parametros pmTipoHorario = new Parametros();
            CParametros cpmTipoHorario = new CParametros();
            // Schedules with fihoTipoAsegurado "A" use the general internet schedule-type
            // parameter and all others use the students one, the same split the window methods
            // apply.
            pmTipoHorario = cpmTipoHorario.obtener_parametro(horario_.fihoTipoAsegurado == "A" ? VariablesEstaticas.TIPOHORARIOINTERNET : VariablesEstaticas.TIPOHORARIOINTERNETESTUDIANTES);


            if (pmTipoHorario.fipaValor == VariablesEstaticas.NORMAL)
            {
                if (fecha_actual >= fecha_hora_inicio_fichas_horario &  fecha_actual <= fecha_hora_fin_fichas_horario)
                    return true;
            }
            else
            {
                // DayOfWeek counts Sunday as 0 through Saturday as 6, so this matches only if
                // fihoDia uses that numbering.
                var dayofweek = (int)fecha_solicitud.DayOfWeek;

                if (dayofweek == horario_.fihoDia && fecha_actual >= fecha_hora_inicio_fichas_horario & fecha_actual <= fecha_hora_fin_fichas_horario  )
                    return true;

            }

            return retorno;
        }

        /// <summary>
        /// Start of the issue window. In NORMAL mode it is the date
        /// VariablesEstaticas.OBTENER_FECHA_POR_DIA gives for the schedule's day, moved back
        /// fihoDiasAntesIni days, at fihoHoraIniFichas. Otherwise it is today's date plus the time
        /// held in the per-day start parameter.
        /// </summary>
        public DateTime obtener_horario_fechahora_inicio_solicitud(Horario horario_, DateTime fecha_solicitud)
        {
            Parametros pmTipoHorario = new Parametros();
            Parametros pmTipoHorarioEstudiantes = new Parametros();
            CParametros cpmTipoHorario = new CParametros();
            DateTime fecha_inicio = new DateTime();
            DateTime fecha_y_horaincio;
            pmTipoHorario = cpmTipoHorario.obtener_parametro(VariablesEstaticas.TIPOHORARIOINTERNET);
            pmTipoHorarioEstudiantes = cpmTipoHorario.obtener_parametro(VariablesEstaticas.TIPOHORARIOINTERNETESTUDIANTES);
            

            if (horario_.fihoTipoAsegurado == "A")
            {
                
                if (pmTipoHorario.fipaValor == VariablesEstaticas.NORMAL)
                {
                    fecha_y_horaincio = VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario_.fihoDia);
                    // Example: a Thursday day date with fihoDiasAntesIni 2 gives Tuesday at
                    // midnight, and fihoHoraIniFichas 08:00 makes the start Tuesday 08:00.
                    fecha_y_horaincio = fecha_y_horaincio.Date.AddDays(-horario_.fihoDiasAntesIni).Date;
                    fecha_inicio = fecha_y_horaincio.Add(horario_.fihoHoraIniFichas);

                }
                else
                {
                    pmTipoHorario = new Parametros();
                    pmTipoHorario = cpmTipoHorario.obtener_parametro(VariablesEstaticas.HORARIOINICIOINTERNETDIA);
                    TimeSpan horainicio_d = TimeSpan.Parse(pmTipoHorario.fipaValor);
                    DateTime fecha_hoy = DateTime.Now;
                    fecha_inicio = fecha_hoy.Date.Add(horainicio_d);
                }

            }
            else
            {


                if (pmTipoHorarioEstudiantes.fipaValor == VariablesEstaticas.NORMAL)
                { 
                    fecha_y_horaincio= VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario_.fihoDia);
                    fecha_y_horaincio = fecha_y_horaincio.Date.AddDays(-horario_.fihoDiasAntesIni).Date;
                    fecha_inicio = fecha_y_horaincio.Add(horario_.fihoHoraIniFichas);

                }
                else
                {
                    pmTipoHorario = new Parametros();
                    pmTipoHorario = cpmTipoHorario.obtener_parametro(VariablesEstaticas.HORARIOINICIOINTERNETESTUDIANTESDIA);
                    TimeSpan horainicio_d = TimeSpan.Parse(pmTipoHorario.fipaValor);
                    DateTime fecha_hoy = DateTime.Now;
                    fecha_inicio = fecha_hoy.Date.Add(horainicio_d);
                }
            }


            return fecha_inicio;


           
        }

        
        /// <summary>
        /// End of the issue window. NORMAL mode mirrors the start but uses fihoDiasAntesFin and
        /// fihoHoraFinFichas. Otherwise the end is today at the schedule's start time fihoHoraI
        /// minus a minutes-before parameter.
        /// </summary>
        public DateTime obtener_horario_fechahora_fin_solicitud(Horario horario_, DateTime fecha_solicitud)
        {
            Parametros pmTipoHorario = new Parametros();
            Parametros pmTipoHorarioEstudiantes = new Parametros();
            CParametros cpmTipoHorario = new CParametros();

            pmTipoHorario = cpmTipoHorario.obtener_parametro(VariablesEstaticas.TIPOHORARIOINTERNET);
            pmTipoHorarioEstudiantes = cpmTipoHorario.obtener_parametro(VariablesEstaticas.TIPOHORARIOINTERNETESTUDIANTES);
            
            DateTime fecha_fin = new DateTime();
            DateTime fecha_y_horaincio;
             if (horario_.fihoTipoAsegurado == "A")
            {
                
                if (pmTipoHorario.fipaValor == VariablesEstaticas.NORMAL)
                {
                    fecha_y_horaincio = VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario_.fihoDia);
                    fecha_y_horaincio = fecha_y_horaincio.Date.AddDays(-horario_.fihoDiasAntesFin).Date;
                    fecha_fin = fecha_y_horaincio.Add(horario_.fihoHoraFinFichas);

                }
                else
                {
                    Parametros pmHorarioInternetDia = new Parametros();
                    Parametros pmMinAntesInternetDia = new Parametros();
                    pmHorarioInternetDia = cpmTipoHorario.obtener_parametro(VariablesEstaticas.HORARIOINICIOINTERNETDIA);
                    pmMinAntesInternetDia = cpmTipoHorario.obtener_parametro(VariablesEstaticas.MINANTESINTERNETDIA);
                    // The minutes-before value is parsed as a TimeSpan, so it must be written as a
                    // time such as "00:30"; a bare "30" parses as thirty days.
                    TimeSpan minutosantes = TimeSpan.Parse(pmMinAntesInternetDia.fipaValor);
                    TimeSpan horainicio = TimeSpan.Parse(pmHorarioInternetDia.fipaValor);
                    DateTime fecha_hoy = DateTime.Now;
                    // Example: fihoHoraI 08:00 and "00:30" give today at 07:30.
                    fecha_fin = fecha_hoy.Date.Add(horario_.fihoHoraI)-minutosantes;
                }
            }
            else
            {
                if (pmTipoHorarioEstudiantes.fipaValor == VariablesEstaticas.NORMAL)
                {
                    fecha_y_horaincio = VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario_.fihoDia);
                    fecha_y_horaincio = fecha_y_horaincio.Date.AddDays(-horario_.fihoDiasAntesFin).Date;
                    fecha_fin = fecha_y_horaincio.Add(horario_.fihoHoraFinFichas);
                }
                else
                {
                    Parametros pmHorarioInternetDia = new Parametros();
                    Parametros pmMinAntesInternetDia = new Parametros();
                    pmHorarioInternetDia = cpmTipoHorario.obtener_parametro(VariablesEstaticas.HORARIOINICIOINTERNETESTUDIANTESDIA);
                    pmMinAntesInternetDia = cpmTipoHorario.obtener_parametro(VariablesEstaticas.MINANTESINTERNETESTUDIANTESDIA);
                    TimeSpan minutosantes = TimeSpan.Parse(pmMinAntesInternetDia.fipaValor);
                    TimeSpan horainicio = TimeSpan.Parse(pmHorarioInternetDia.fipaValor);
                    DateTime fecha_hoy = DateTime.Now;
                    fecha_fin = fecha_hoy.Date.Add(horario_.fihoHoraI) - minutosantes;
                }
            }
          return fecha_fin;  


        }

    }
}
