/*
 * Issues a medical appointment ticket on the first load of the page, using ids and a request date
 * taken from the query string. Page_Load rebuilds the shared error list on every request and, only
 * on the first GET, resets the display fields and runs registrar_servicioficha. That method looks
 * up the specialty, doctor, affiliate, person, holder, schedule and office. It then runs four
 * checks in a fixed order inside one TransactionScope. Only when all of them pass does it insert a
 * service and then a ticket linked to that service, copy the results into the public fields and
 * complete the scope. The check methods put their messages in listListaErrores, and some of them
 * show it to the user through MostrarMensaje.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Transactions;

using Fichas.Control.Tools;
using Fichas.Control.Administracion;
using Fichas.Control.Afiliados;
using Fichas.Control.Fichas;

using Fichas.Datos.Administracion;
using Fichas.Datos.Afiliados;
using Fichas.Datos.Fichas;

namespace Fichas.Presentacion
{
    public partial class frmEmitirFicha : System.Web.UI.Page
    {
        #region [ Atributos ]

        /// <summary>
        /// Rebuilt in Page_Load, so it only holds errors from the current request. MostrarMensaje
        /// always gets the whole list, not just the newest entry.
        /// </summary>
        public List<Control.Error> listListaErrores;
        /// <summary>
        /// These public fields keep the defaults from crear_variables until registrar_servicioficha
        /// has passed every check. Page instance fields are not kept between requests.
        /// </summary>
        public Datos.Fichas.Servicio servicio_;
        public Datos.Fichas.Ficha ficha_;
        public Datos.Fichas.Especialidad especialidad_;
        public Datos.Fichas.Medico medico_;
        public Datos.Afiliados.Afiliado afiliado_;
        public Datos.Administracion.Persona persona_;
        public Datos.Fichas.Horario horario_;
        public Datos.Fichas.Consultorio consultorio_;

        /// <summary>
        /// The affiliate's holder, looked up through afafiTitular.
        /// </summary>
        public Datos.Administracion.Persona titular_;

        /// <summary>
        /// Filled with the value from generar_horapresentacion. hora_at_ is the schedule's start
        /// time fihoHoraI.
        /// </summary>
        public TimeSpan hora_pre_;
        public TimeSpan hora_at_;
        public int nro_ficha_;
        /// <summary>
        /// Starts as DateTime.Now. It is set from the schedule day before the checks run, because
        /// validar_horario_listado reads it for the web slot count.
        /// </summary>
        public DateTime fecha_presentacion_;
        public DateTime fecha_atencion_;
        /// <summary>
        /// Taken from the fecha_sol query parameter. Every count and limit check measures against
        /// this date.
        /// </summary>
        public DateTime fecha_solicitud_;

        #endregion [ Atributos ]

        #region [ Eventos ]

        protected void Page_Load(object sender, EventArgs e)
        {
            listListaErrores = new List<Control.Error>();
            // On a postback neither method runs, so the fields stay null or default. The ticket is
            // issued only once, on the first GET.
            if (!this.IsPostBack)
            {
                this.crear_variables();
                this.registrar_servicioficha();
            }
        }

        #endregion [ Eventos ]

        #region [ Metodos ]

        /// <summary>
        /// A zero TimeSpan and DateTime.MinValue are only placeholders. The two dates start at the
        /// current time.
        /// </summary>
        public void crear_variables()
        {
            ficha_ = new Datos.Fichas.Ficha();
            servicio_ = new Datos.Fichas.Servicio();
            afiliado_ = new Datos.Afiliados.Afiliado();
            persona_ = new Datos.Administracion.Persona();
            medico_ = new Datos.Fichas.Medico();
            especialidad_ = new Datos.Fichas.Especialidad();
            horario_ = new Datos.Fichas.Horario();
            consultorio_ = new Datos.Fichas.Consultorio();
            
            hora_at_ = new TimeSpan();
            hora_pre_ = new TimeSpan();
            nro_ficha_ = 0;
            fecha_solicitud_ = new DateTime();

            fecha_atencion_ = DateTime.Now;
            fecha_presentacion_ = DateTime.Now;

            titular_ = new Datos.Administracion.Persona();
        }

        /// <summary>
        /// Clears the entity fields only. titular_, the times, the ticket number and the dates keep
        /// their values.
        /// </summary>
        public void variables_nulos()
        {
            ficha_ = null;
            servicio_ = null;
            afiliado_ = null;
            persona_ = null;
            medico_ = null;
            especialidad_ = null;
            horario_ = null;
            consultorio_ = null;
        }

        public void registrar_servicioficha()
        {
            // Convert.ToInt32 returns 0 when a parameter is missing and throws FormatException for
            // non-numeric text. These lines are outside both try blocks, so that exception leaves
            // the method.
            Int32 afiliado = Convert.ToInt32(Request.QueryString["_afiliado"]);
            Int32 medico = Convert.ToInt32(Request.QueryString["_medico"]);
            Int32 especialidad = Convert.ToInt32(Request.QueryString["_especialidad"]);
            Int32 dia = Convert.ToInt32(Request.QueryString["_dia"]);
            Int32 consultorio = Convert.ToInt32(Request.QueryString["_consultorio"]);
            Int32 turno = Convert.ToInt32(Request.QueryString["_turno"]);
            // A missing fecha_sol gives DateTime.MinValue. The text is parsed with the current
            // culture.
            fecha_solicitud_ = Convert.ToDateTime(Request.QueryString["fecha_sol"]);

            Datos.Fichas.Especialidad especialidadTemp = new Datos.Fichas.Especialidad();
            Datos.Afiliados.Afiliado afiliadoTemp = new Datos.Afiliados.Afiliado();
            Datos.Administracion.Persona personaTemp = new Datos.Administracion.Persona();
            Datos.Administracion.Persona titularTemp = new Datos.Administracion.Persona();
            Datos.Fichas.Medico medicoTemp = new Datos.Fichas.Medico();
            Datos.Fichas.Consultorio consultorioTemp = new Datos.Fichas.Consultorio();
            Datos.Fichas.Servicio servicioTemp = new Datos.Fichas.Servicio();
            Datos.Fichas.Horario horarioTemp = new Datos.Fichas.Horario();
            Datos.Fichas.Ficha fichaTemp = new Datos.Fichas.Ficha();

            Control.Fichas.CEspecialidad Ciespecialidad = new Control.Fichas.CEspecialidad();
            Control.Afiliados.CAfiliado Ciafiliado = new Control.Afiliados.CAfiliado();
            Control.Administracion.CPersona Cipersona = new Control.Administracion.CPersona();
            Control.Administracion.CPersona Cititular = new Control.Administracion.CPersona();
            Control.Fichas.CMedico Cimedico = new Control.Fichas.CMedico();
            Control.Fichas.CConsultorio Ciconsultorio = new Control.Fichas.CConsultorio();
            Control.Fichas.CServicio Ciservicio = new Control.Fichas.CServicio();
            Control.Fichas.CHorario Cihorario = new Control.Fichas.CHorario();
            Control.Fichas.CFicha Cificha = new Control.Fichas.CFicha();

            // Mono (mono/mono#16440): al cerrar el TransactionScope, SqlClient lanza ObjectDisposedException
            // despues de que el servidor ya confirmo o deshizo la transaccion.
            try {
            // Both inserts happen inside this scope. If Complete is never reached, because a check
            // fails or something throws, disposing the scope rolls the transaction back.
            using (TransactionScope t = new TransactionScope())
            {
                try
                {
                    especialidadTemp = Ciespecialidad.buscar(especialidad);
                    medicoTemp = Cimedico.buscar(medico);
                    afiliadoTemp = Ciafiliado.buscar(afiliado);
                    // The person is looked up with the affiliate code, so persona_ depends on the
                    // affiliate and the person sharing the same key.
                    personaTemp = Cipersona.buscar(afiliado);
                    // If the affiliate lookup returned null, this line throws. The catch below
                    // then records the message.
                    titularTemp = Cititular.buscar(afiliadoTemp.afafiTitular);
                    // The schedule is chosen by office, doctor, day and shift, and also by the
                    // affiliate's type.
                    horarioTemp = Cihorario.buscar(consultorio, medicoTemp.fimeCodigo, dia, turno, afiliadoTemp.afafiTipoAfiliado);
                    consultorioTemp = Ciconsultorio.buscar(consultorio);
                    fecha_presentacion_ = Control.Tools.VariablesEstaticas.OBTENER_FECHA_POR_DIA(horarioTemp.fihoDia);

                    // Assigned before the checks because validar_horario_listado reads
                    // especialidad_.fiespCodigo. If this line moved below the checks, that method
                    // would read the default specialty.
                    especialidad_ = especialidadTemp;

                    // Each nested if stops at the first check that fails. No record is inserted
                    // and Complete is not called. The order is patient limits, then the schedule
                    // window and slots, then the per-doctor limit, then the slots again.
                    if (this.es_valido_datos_paciente(afiliadoTemp.afafiCodigo, afiliadoTemp.afafiMatricula))
                    {
                        if (this.validar_horario_listado(horarioTemp))
                        {
                            // The affiliate's own code is passed as the titular parameter, so the
                            // per-doctor limit is counted for this affiliate.
                            if (this.validar_horario(afiliadoTemp.afafiCodigo, medicoTemp.fimeCodigo))
                            {
                                // Checks the slots again, this time using the schedule-day date
                                // for both the web count and the system count.
                                if (this.validar_estado_cupos(horarioTemp, especialidadTemp.fiespCodigo))
                                {
                                    // The presentation time and the ticket number are both
                                    // computed from the schedule, the specialty and the request
                                    // date before anything is inserted.
                                    TimeSpan horapre = Cificha.generar_horapresentacion(horarioTemp, especialidadTemp.fiespCodigo, fecha_solicitud_);
                                    TimeSpan horaatencion = horarioTemp.fihoHoraI;
                                    int nficha = Cificha.generar_nro_ficha(horarioTemp, especialidadTemp.fiespCodigo, fecha_solicitud_);

                                    int servicio_cod = 0;
                                    int ficha_cod = 0;

                                    // The service is inserted first because the ticket insert
                                    // needs the returned servicio_cod.
                                    servicio_cod = Ciservicio.insertar(afiliadoTemp.afafiTitular, afiliadoTemp.afafiCodigo, medicoTemp.fimeCodigo, fecha_solicitud_,
                                        DateTime.Now, Control.Tools.VariablesEstaticas.USUARIOWEB);
                                    // The two fixed literals and the ticket number go into the new
                                    // ticket together with the times computed above.
                                    ficha_cod = Cificha.insertar(servicio_cod, fecha_solicitud_, consultorio, dia, turno, horapre, horaatencion,
                                                                             "A", "E", nficha, Control.Tools.VariablesEstaticas.USUARIOWEB, DateTime.Now);

                                    // The inserted records are read from the same controller
                                    // instances whose insertar calls ran just above.
                                    ficha_ = Cificha.ficha;
                                    servicio_ = Ciservicio.servicio;
                                    afiliado_ = afiliadoTemp;
                                    persona_ = personaTemp;
                                    medico_ = medicoTemp;
                                    especialidad_ = especialidadTemp;
                                    horario_ = horarioTemp;
                                    consultorio_ = consultorioTemp;
                                    titular_ = titularTemp;

                                    hora_pre_ = horapre;
                                    hora_at_ = horaatencion;
                                    nro_ficha_ = nficha;
                                    fecha_atencion_ = Control.Tools.VariablesEstaticas.OBTENER_FECHA_POR_DIA(horarioTemp.fihoDia);
                                    // The attention date and the presentation date both come from
                                    // the schedule's day, so they are always equal here.
                                    fecha_presentacion_ = Control.Tools.VariablesEstaticas.OBTENER_FECHA_POR_DIA(horarioTemp.fihoDia);
                                    // This is the only call to Complete, so the inserts are kept
                                    // only when this line runs.
                                    t.Complete();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This catch is inside the using block. The message is recorded and shown, and
                    // the scope is then disposed without completing.
                    Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = ex.Message;
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                }
            }
            } catch (Exception ex) when (ex is ObjectDisposedException || ex.InnerException is ObjectDisposedException) { }
        }

        /// <summary>
        /// Returns whatever CPersona.buscar gives for the code. The new Persona created first is
        /// replaced.
        /// </summary>
        public Datos.Administracion.Persona buscar_persona(Int32 codigo_persona)
        {
            Datos.Administracion.Persona person = new Datos.Administracion.Persona();
            Control.Administracion.CPersona Cperson = new Control.Administracion.CPersona();
            person = Cperson.buscar(codigo_persona);
            return person;
        }

        /// <summary>
        /// Returns true only when the schedule passes the normal-ticket time rule and both the web
        /// count and the system count are at least 1. For example, web 3 and system 0 returns
        /// false. Only an exception adds an error here.
        /// </summary>
        public bool validar_horario_listado(Datos.Fichas.Horario horario)
        {
            Boolean salida = false;
            try
            {
                Control.Fichas.CHorario Cihorario = new Control.Fichas.CHorario();

                if (Cihorario.horario_cumple_fechahora_solicitud_fichas_normal(horario, fecha_solicitud_))
                {
                    // The web count uses fecha_presentacion_ and the system count uses
                    // fecha_solicitud_. Both of those, and especialidad_, must already be set by
                    // the caller.
                    Int32 cupes_web = Cihorario.cupos_disponibles_horario_web(horario, especialidad_.fiespCodigo, fecha_presentacion_);
                    Int32 cupos_sistema = Cihorario.cupos_disponibles_horario_sistema(horario, especialidad_.fiespCodigo, fecha_solicitud_);

                    if (cupes_web >= 1 && cupos_sistema >= 1)
                    {
                        return true;
                    }
                }
                // Reached when the time rule fails or a count is below 1.
                return salida;
            }
            catch (Exception e)
            {

                Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = e.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return salida;
            }
        }

        public bool validar_horario(Int32 titular, Int32 medico)
        {
            bool salida = true;
            try
            {
                Datos.Fichas.Ficha ficha = new Datos.Fichas.Ficha();
                Control.Fichas.CFicha Cificha = new Control.Fichas.CFicha();
                Datos.Fichas.Parametros param = new Datos.Fichas.Parametros();
                Control.Fichas.CParametros Cifichaparam = new Control.Fichas.CParametros();
                // The per-doctor limit comes from a stored parameter. A non-numeric value throws
                // and is caught below.
                int parametro_valor = Convert.ToInt32(Cifichaparam.obtener_parametro(Control.Tools.VariablesEstaticas.FICHASPARAUNMEDICO).fipaValor);

                // For example, with a limit of 1 and one existing ticket with this doctor, 1 >= 1
                // holds and the method returns false with a message.
                if (Cificha.cantidad_fichas_beneficiario_por_medico(titular, fecha_solicitud_, medico) >= parametro_valor)
                {
                    Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "El asegurado ya tiene " + parametro_valor + " ficha con el mismos médico, porfavor seleccione otro.";
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                    return false;
                }
            }
            catch (Exception e)
            {
                Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = e.Message;
                listListaErrores.Add(error);
                return salida;
            }
            return salida;
        }

        /// <summary>
        /// Checks, in order, that the affiliate exists, that the matricula is valid, that the
        /// credential is current on the request date, the per-affiliate daily limit, and then the
        /// family limit for non-holders only. Each failure adds one message and returns false.
        /// </summary>
        public bool es_valido_datos_paciente(Int32 codigo_paciente, String matricula_paciente)
        {
            bool salida = true;
            Datos.Afiliados.Afiliado afiliado = new Datos.Afiliados.Afiliado();
            Control.Afiliados.CAfiliado Ciafiliado = new Control.Afiliados.CAfiliado();
            try
            {
                // The counts and limits below are read before the existence check. If this lookup
                // returns null, the afafiTitular access throws and the catch returns false.
                afiliado = Ciafiliado.buscar(codigo_paciente);
                Datos.Fichas.Ficha ficha = new Datos.Fichas.Ficha();
                Control.Fichas.CFicha Cificha = new Control.Fichas.CFicha();
                Datos.Fichas.Parametros param = new Datos.Fichas.Parametros();
                Control.Fichas.CParametros Cifichaparam = new Control.Fichas.CParametros();

                int catidad_asegurado = Cificha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha_solicitud_);
                // Counted for the holder's group, using afafiTitular, not for the patient.
                int catidad_beneficiario = Cificha.cantidad_fichas_beneficiario(afiliado.afafiTitular, fecha_solicitud_);
                int parametro_valueA = Convert.ToInt32(Cifichaparam.obtener_parametro(Control.Tools.VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                int parametro_valueFT = Convert.ToInt32(Cifichaparam.obtener_parametro(Control.Tools.VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);

                if (Ciafiliado.existe_afiliado(codigo_paciente))
                {
                    if (Ciafiliado.matricula_es_valido(matricula_paciente, codigo_paciente))
                    {
                        if (Ciafiliado.credencial_es_vigente(codigo_paciente, fecha_solicitud_))
                        {
                            // For example, with a limit of 1: a count of 0 continues, and a count
                            // of 1 goes to the else branch with the "ya tiene" message.
                            if (catidad_asegurado < parametro_valueA)
                            {
                                // Called with no argument on the same Ciafiliado instance that ran
                                // the earlier lookups and checks. Holders skip the family limit.
                                if (!Ciafiliado.es_titular())
                                {
                                    if (catidad_beneficiario >= parametro_valueFT)
                                    {
                                        Control.Error error = new Control.Error();
                                        error.mensaje = "El Grupo Familiar del Titular ya tiene " + parametro_valueFT + " fichas para el " + fecha_solicitud_.ToString("dd/MM/yyyy");
                                        listListaErrores.Add(error);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                Control.Error error = new Control.Error();
                                error.mensaje = "El Asegurado ya tiene " + parametro_valueA + "  ficha para el " + fecha_solicitud_.ToString("dd/MM/yyyy");
                                listListaErrores.Add(error);
                                return false;
                            }
                        }
                        else
                        {
                            Control.Error error = new Control.Error();
                            error.mensaje = "Contrato no vigente";
                            listListaErrores.Add(error);
                            return false;
                        }
                    }
                    else
                    {
                        Control.Error error = new Control.Error();
                        error.mensaje = "Matrícula o contraseña no Válida";
                        listListaErrores.Add(error);
                        return false;
                    }
                }
                else
                {
                    Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "No existe Afiliado";
                    listListaErrores.Add(error);
                    return false;
                }
                // Reached only when every check passed.
                return salida;
            }
            catch (Exception ex)
            {
                Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                return false;
            }
        }

        /// <summary>
        /// Fails when either the web count or the system count is below 1, and reports the message
        /// right away. Both counts use the date of the schedule's day, not the request date.
        /// </summary>
        public bool validar_estado_cupos(Datos.Fichas.Horario horario, Int32 codEspecialidad)
        {
            Boolean salida = false;
            try
            {
                Control.Fichas.CHorario Cihorario = new Control.Fichas.CHorario();
                int cupes_web = Cihorario.cupos_disponibles_horario_web(horario, codEspecialidad, Control.Tools.VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia));
                int cupos_sistema = Cihorario.cupos_disponibles_horario_sistema(horario, codEspecialidad, Control.Tools.VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia));

                if (cupes_web < 1 || cupos_sistema < 1)
                {
                    Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "Ya no existen fichas disponibles.";
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                    return false;
                }
                else
                {
                    salida = true;
                }
                return salida;
            }
            catch (Exception e)
            {
                Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = e.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return salida;
            }
        }

        public void MostrarMensaje(List<Control.Error> errores)
        {
            // The script key is a constant. ASP.NET emits only the first startup script registered
            // with a given type and key in a request, so later calls in the same request show no
            // second alert.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Debe Seleccionar una Especialidad", "jAlert('" + Control.Tools.VariablesEstaticas.ConvertirAcadena(errores) + "', 'Mensaje');", true);
        }

        #endregion [ Metodos ]
    }
}
