using System;
using System.Web;
using Fichas.Control.Fichas;
using Fichas.Datos.Fichas;

namespace Fichas.Control.Fichas
{
    /// <summary>
    /// Clase de la capa de control del negocio para fichas
    /// </summary>
    public class CFicha
    {
        /// <summary>
        /// The held ficha serves as a parameter holder. Each method sets fields on it and then runs
        /// its query, so values set by an earlier call stay on it.
        /// </summary>
        public Ficha ficha; //declaracion de la clase datos fichas
        /// <summary>
        /// constructor de la clase
        /// </summary>
        public CFicha()
        {
            ficha = new Ficha();
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por un determinado asegurado en una determinada fecha de solicitud
        /// </summary>
        /// <param name="codigo_paciente">codigo paciente</param>
        /// <param name="fecha_solicitud">fecha de solicitud</param>
        /// <returns></returns>
        public int cantidad_fichas_asegurado_hoy(int codigo_paciente, DateTime fecha_solicitud)
        {
            int cantidad = 0;
            ficha.fifiFecha = fecha_solicitud;
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday. fifiDia uses that numbering.
            ficha.fifiDia = (Int32)fecha_solicitud.DayOfWeek;
            cantidad = ficha.cantidad_fichas_asegurado_hoy(codigo_paciente);
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por un determinado beneficiario en una determinada fecha de solicitud
        /// </summary>
        /// <param name="codigo_paciente">codigo paciente</param>
        /// <param name="fecha_solicitud">fecha de solicitud</param>
        /// <returns></returns>
        public int cantidad_fichas_beneficiario(int codigo_paciente, DateTime fecha_solicitud)
        {
            int cantidad = 0;
            ficha.fifiFecha = fecha_solicitud;
            ficha.fifiDia = (Int32)fecha_solicitud.DayOfWeek;
            cantidad = ficha.cantidad_fichas_beneficiario_hoy(codigo_paciente);
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicitads por un determinado beneficiario en una determinada fecha de solicitud
        /// </summary>
        /// <param name="codigo_paciente">codigo paciente</param>
        /// <param name="fecha_solicitud">fecha de solicitud</param>
        /// <returns></returns>
        public int cantidad_fichas_beneficiario_por_medico(int codigo_asegurado, DateTime fecha_solicitud, int codigo_medico)
        {
            int cantidad = 0;
            ficha.fifiFecha = fecha_solicitud;
            // Only fifiFecha is set here. fifiDia keeps the value it already has.
            cantidad = ficha.cantidad_fichas_beneficiario_hoy_por_medico(codigo_asegurado, codigo_medico);
            return cantidad;
        }
        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicidas por medico en cierta fecha
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public int cantidad_fichas_solicidas_por_medicoespecialidad_web(int medico, int especialidad, int dia, int turno, DateTime fecha_inicio,DateTime fecha_fin)
        {
            int cantidad = 0;

            // Both dates are passed through unchanged. CHorario passes the request date as both
            // start and end to count a single day.
            cantidad = ficha.cantidad_fichas_solicitadas_medico_especialidad_web(medico, especialidad, dia, turno, fecha_inicio, fecha_fin);
            return cantidad;
        }

        /// <summary>
        /// Métodos que me retorna la cantidad de fichas solicidas por medico en cierta fecha
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public int cantidad_fichas_solicidas_por_medicoespecialidad_sistema(int medico, int especialidad, int dia, int turno, DateTime fecha_inicio, DateTime fecha_fin)
        {
            int cantidad = 0;

            cantidad = ficha.cantidad_fichas_solicitadas_medico_especialidad_sistema(medico, especialidad, dia, turno, fecha_inicio, fecha_fin);
            return cantidad;
        }

        /// <summary>
        /// metodo que retorna los datos de la ultima ficha solicitada
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="especailidad"></param>
        /// <param name="dia"></param>
        /// <param name="turno"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public Ficha obtener_ultima_fichasolicitada(int medico, int especailidad, int dia, int turno, DateTime fecha_inicio, DateTime fecha_fin)
        {
            Ficha ficha_ = new Ficha();
            // The result replaces the new instance. It is null when nothing was requested in the
            // window, and generar_horapresentacion depends on that.
            ficha_ = ficha.ultima_ficha_solicitada_medico_espcialidad_sistema(medico, especailidad, dia, turno, fecha_inicio, fecha_fin);
       
            return ficha_;
        }

        /// <summary>
        /// metodo que retorna los datos de la ultima ficha solicitada
        /// </summary>
        /// <param name="medico"></param>
        /// <param name="especailidad"></param>
        /// <param name="dia"></param>
        /// <param name="turno"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public Ficha obtener_ultima_ficha(int medico, int especailidad, int dia, int turno, DateTime fecha_solicitud)
        {
            Ficha ficha_ = new Ficha();
            // A null result means no ticket exists yet. generar_nro_ficha then starts numbering at
            // 1.
            ficha_ = ficha.ultima_ficha_solicitada(medico, especailidad, dia, turno, fecha_solicitud);
            return ficha_;
        }

        /// <summary>
        /// metodo que retorna la ultima fecha de ficha de un paciente
        /// </summary>
        /// <param name="cod_afiliado"></param>
        /// <returns></returns>
        public Ficha obtener_ultima_ficha(int cod_afiliado)
        {
            Ficha ficha_ = new Ficha();
            ficha_ = ficha.ultimaFechaFicha(cod_afiliado);
            return ficha_;
        }

        /// <summary>
        /// metodo que retorna la ultima fecha de ficha de un paciente
        /// </summary>
        /// <param name="cod_afiliado"></param>
        /// <returns></returns>
        public DateTime obtenerUltimaFechaFicha(int cod_afiliado)
        {
            Ficha ficha_ = ficha.ultimaFechaFicha(cod_afiliado);
            System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
            DateTime fecha;
            // With no earlier ticket, a fixed early date is returned, so any comparison treats the
            // last ticket as long past.
            if (ficha_ == null)
                fecha = DateTime.ParseExact("01/01/1900 00:00", "dd/MM/yyyy hh:mm", provider);
            else
                fecha = ficha_.fifiFecha;
            return fecha;
        }

        /// <summary>
        /// metodo que retorn la ultima especialidad de la ultima ficha solicitida
        /// </summary>
        /// <param name="cod_afiliado"></param>
        /// <returns></returns>
        public int obtenerUltimaEspecialidadFicha(int cod_afiliado)
        {
            int fecha = ficha.ultimaEspecialidadFicha(cod_afiliado);
            return fecha ;
        }

        /// <summary>
        /// Métodos que me permite insertar una ficha solicitada en la base de datos
        /// retorna el codigo de la ficha insertada
        /// </summary>
        /// <returns></returns>
        public int insertar(int fifiServicio, DateTime fifiFecha, int fifiConsultorio, int 
                                fifiDia, int fifiTurno, TimeSpan fifiHoraPre, TimeSpan fifiHoraAt,
                                    string fifiEstado, string fifiIntExt, int fifiNroFicha, 
                                         string usr, DateTime fhr )
        {
            int codigo = 0;//inicializamos codigo gergistro insertado con cero
            //se setean los datos de la ficha que se van a insertar en la base de datos
            ficha.fifiServicio = fifiServicio;
            ficha.fifiFecha = fifiFecha;
            ficha.fifiConsultorio = fifiConsultorio;
            ficha.fifiDia = fifiDia;
            ficha.fifiTurno = fifiTurno;
            ficha.fifiHoraPre = fifiHoraPre;
            ficha.fifiHoraAt = fifiHoraAt;
            ficha.fifiEstado = fifiEstado;
            ficha.fifiIntExt = fifiIntExt;
            ficha.fifiNroFicha = fifiNroFicha;
            ficha.usr = usr;
            ficha.fhr = fhr;
            //inserta la ficha en la bas de datos
            codigo = ficha.insertar();
            return codigo;
        }

        /// <summary>
        /// metodo que genera la hora de presentacion para una cita medica
        /// </summary>
        /// <param name="horario_"></param>
        /// <param name="codigo_especialidad"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public TimeSpan generar_horapresentacion(Horario horario_,  int codigo_especialidad, DateTime fecha_solicitud)
        {
            // Spreads the tickets evenly over the attention window. The first ticket gets the
            // window start, and each later one gets the previous presentation time plus one slot.
            Ficha ficha_ = new Ficha();
            CFicha cficha = new CFicha();
            CHorario chorario = new CHorario();
            CBloqueo cbloqueo = new CBloqueo();
			TimeSpan hora;
            DateTime inicio_solicitud = new DateTime();
            DateTime fin_solicitud = new DateTime();
            inicio_solicitud = chorario.obtener_horario_fechahora_inicio_solicitud(horario_, fecha_solicitud);
            fin_solicitud = chorario.obtener_horario_fechahora_fin_solicitud(horario_, fecha_solicitud);
            // A block for the doctor on that date within the schedule's hours shortens the window,
            // and its tickets are taken off the count.
            Bloqueo bloqueo = cbloqueo.buscarPorMedicoFecha(horario_.fihoCodigoMedico, fecha_solicitud, horario_.fihoHoraI, horario_.fihoHoraF);//atencion agregue horario al bloque 20131223
            ficha_ = cficha.obtener_ultima_fichasolicitada(horario_.fihoCodigoMedico, codigo_especialidad,
                horario_.fihoDia, horario_.fihoTurno, inicio_solicitud, fin_solicitud);
            TimeSpan horainicio, horafin;
            int cantidad_fichas, minutos_adicionar;
            TimeSpan rango_minutos;
            if (bloqueo != null)
            {//si existe un bloqueo que coincida con la hora de inicio se adiciona el bloqueo
                // If the block starts at the schedule's start, attention begins when the block
                // ends. Otherwise the window ends where the block starts, and any time after the
                // block is left out.
                if (bloqueo.fibloHoraInicio == horario_.fihoHoraI)
                {
                    horainicio = bloqueo.fibloHorafin;
                    horafin = horario_.fihoHoraF;
                }
                else
                {
                    horainicio = horario_.fihoHoraI;
                    horafin = bloqueo.fibloHoraInicio;
                }
            }
            else
            {
                horainicio = horario_.fihoHoraI;
                horafin = horario_.fihoHoraF;
            }
            cantidad_fichas = horario_.fihoCupo + horario_.fihoCupoAd;
            if (bloqueo != null)
            {//si existe un bloqueo se le resta la cantidad de fichas que se va a solicitar
               cantidad_fichas -= bloqueo.fibloCantidadFichas;
            }
            // The ticket count must be positive, or DivideByZeroException is thrown. Example:
            // 08:00-12:00 with 14 + 2 tickets gives 240 / 16 = 15 minutes. Integer division drops
            // any remainder.
            minutos_adicionar = (int)(horafin - horainicio).TotalMinutes / cantidad_fichas;
            if (ficha_ == null)
            {//si no existe fichas se retorna la hora de inicio los minutos
				// No ticket in the request window yet, so this is the first slot.
				hora = horainicio;
            }
            else
            {
                 rango_minutos = new TimeSpan(0, minutos_adicionar, 0);
                // Example: the last ticket at 08:45 with 15-minute slots gives 09:00.
                hora = ficha_.fifiHoraPre + rango_minutos;
            }
            return hora;
        }

        /// <summary>
        /// metodo que retoran el numero de la ficha nueva que se va a solicitar
        /// </summary>
        /// <param name="horario_"></param>
        /// <param name="codigo_especialidad"></param>
        /// <param name="fecha_solicitud"></param>
        /// <returns></returns>
        public int generar_nro_ficha(Horario horario_, int codigo_especialidad,DateTime fecha_solicitud)
        {
        
            // Numbers run 1, 2, 3 per doctor, specialty, weekday and shift. The next number is the
            // last one plus 1.
            int nro_ficha = 0;
         
            CFicha cficha = new CFicha();
            CHorario chorario = new CHorario();
            Ficha ficha_ = new Ficha();
            DateTime inicio_solicitud = new DateTime();
            DateTime fin_solicitud = new DateTime();
            inicio_solicitud = chorario.obtener_horario_fechahora_inicio_solicitud(horario_, fecha_solicitud);
            fin_solicitud = chorario.obtener_horario_fechahora_fin_solicitud(horario_, fecha_solicitud);
            // The last ticket is looked up by the request date, not by the request window.
            ficha_ = cficha.obtener_ultima_ficha(horario_.fihoCodigoMedico, codigo_especialidad,
             horario_.fihoDia, horario_.fihoTurno,  fecha_solicitud);
            if (ficha_ == null)
            {
                nro_ficha = 1;
            }
            else
            {
                nro_ficha = ficha_.fifiNroFicha + 1;
            }
	
            return nro_ficha;
        }
    }
}
