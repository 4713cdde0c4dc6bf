/*
 * Shows the data of a ficha about to be issued and gates the move to the issue page. On first
 * load, the query-string codes are turned into specialty, doctor, afiliado, person, titular,
 * schedule and consulting-room objects. A presentation time and ficha number are then generated,
 * and everything is stored in Session together with the URL of frmEmitirFicha.aspx. The Emitir
 * postback reads those values back and checks the patient's limits, the schedule window and free
 * slots, and the per-doctor limit, redirecting only if all pass. Error messages are shown as a
 * jAlert through MostrarMensaje.
 */
using Fichas.Datos.Administracion;
using Fichas.Datos.Afiliados;
using Fichas.Datos.Fichas;
using Fichas.Control.Afiliados;
using Fichas.Control.Administracion;
using Fichas.Control.Fichas;
using Fichas.Control.Tools;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Fichas.Presentacion
{
    public partial class frmDatosFicha : System.Web.UI.Page
    {

        /// <summary>
        /// Created anew in Page_Load on each request. MostrarMensaje is always passed the whole
        /// list, so a second message in one request repeats the first.
        /// </summary>
        public List<Control.Error> listListaErrores;
        // Lo que la primera carga deja para el postback (Emitir) va en la sesion de cada usuario.
        public Especialidad especialidad_ { get { return (Especialidad)Session["especialidad_"]; } set { Session["especialidad_"] = value; } }
        /// <summary>
        /// These getters cast the Session entry directly, so a missing entry yields null and a
        /// later member access throws.
        /// </summary>
        public Medico medico_ { get { return (Medico)Session["medico_"]; } set { Session["medico_"] = value; } }
        public Afiliado afiliado_ { get { return (Afiliado)Session["afiliado"]; } set { Session["afiliado"] = value; } }
        public Persona persona_ { get { return (Persona)Session["persona_"]; } set { Session["persona_"] = value; } }
        public Horario horario_ { get { return (Horario)Session["horario"]; } set { Session["horario"] = value; } }
        public Consultorio consultorio_ { get { return (Consultorio)Session["consultorio_"]; } set { Session["consultorio_"] = value; } }
        public Persona titular_ { get { return (Persona)Session["titular_"]; } set { Session["titular_"] = value; } }
        /// <summary>
        /// TimeSpan entries fall back to TimeSpan.Zero when missing, avoiding the exception from
        /// unboxing null.
        /// </summary>
        public TimeSpan hora_atencion_ { get { return (TimeSpan)(Session["hora_atencion_"] ?? new TimeSpan()); } set { Session["hora_atencion_"] = value; } }
        public TimeSpan hora_presentacion_ { get { return (TimeSpan)(Session["hora_presentacion_"] ?? new TimeSpan()); } set { Session["hora_presentacion_"] = value; } }
        /// <summary>
        /// Convert.ToDateTime turns a missing entry into DateTime.MinValue.
        /// </summary>
        public DateTime fecha_atencion_ { get { return Convert.ToDateTime(Session["fecha_atencion_"]); } set { Session["fecha_atencion_"] = value; } }
        public DateTime fecha_presentacion_ { get { return Convert.ToDateTime(Session["fecha_presentacion_"]); } set { Session["fecha_presentacion_"] = value; } }
        public DateTime fecha_solicitud_ { get { return Convert.ToDateTime(Session["fecha_solicitud_"]); } set { Session["fecha_solicitud_"] = value; } }
        /// <summary>
        /// A plain field, not kept in Session: the Emitir postback runs on a new page instance,
        /// where it is 0 again.
        /// </summary>
        public int nro_ficha_;

        protected void Page_Load(object sender, EventArgs e)
        {
             listListaErrores = new List<Control.Error>();
            // Only the first GET loads data; a postback relies on what that load left in Session.
            if (!IsPostBack)
            {
                crear_variables();
                mostrar_datos_ficha();
                
            }

        }

        /// <summary>
        /// Resets the per-ficha Session entries first. If mostrar_datos_ficha fails before its
        /// assignments, Emitir then sees empty objects rather than those of a ficha loaded earlier
        /// in the same session.
        /// </summary>
        public void crear_variables()
        {
            afiliado_ = new Afiliado();
            persona_ = new Persona();
            medico_ = new Medico();
            especialidad_ = new Especialidad();
            horario_ = new Horario();
            consultorio_ = new Consultorio();
            hora_atencion_ = new TimeSpan();
            hora_presentacion_ = new TimeSpan();
            nro_ficha_ = 0;
            fecha_solicitud_ = new DateTime();
            titular_ = new Persona();

        }

        public void mostrar_datos_ficha()
        {
            int codigo_afiliado, codigo_medico, codigo_especialidad, dia_, consultorio_c, turno_;

            // These conversions run before the try. A missing parameter gives 0, or
            // DateTime.MinValue for the date, while a malformed one throws out of Page_Load
            // without reaching MostrarMensaje.
            codigo_afiliado = Convert.ToInt32(Request.QueryString["afiliado"]);
            codigo_medico = Convert.ToInt32(Request.QueryString["medico"]);
            codigo_especialidad = Convert.ToInt32(Request.QueryString["especialidad"]);
            dia_ = Convert.ToInt32(Request.QueryString["dia"]);
            consultorio_c = Convert.ToInt32(Request.QueryString["consultorio"]);
            turno_ = Convert.ToInt32(Request.QueryString["turno"]);
            // Parsed with the current culture; the outgoing URL later writes it back as
            // dd/MM/yyyy.
            fecha_solicitud_ = Convert.ToDateTime(Request.QueryString["fecha_sol"]);

            Especialidad especialialidad = new Especialidad();
            Afiliado afiliado = new Afiliado();
            Persona persona = new Persona();
            Persona titular = new Persona();
            Medico medico = new Medico();
            Consultorio consultorio = new Consultorio();
            Servicio servicio = new Servicio();
            Horario horario = new Horario();
            Ficha ficha = new Ficha();
            CEspecialidad cespecialidad = new CEspecialidad();
            CAfiliado cafiliado = new CAfiliado();
            CPersona cpersona = new CPersona();
            CPersona ctitular = new CPersona();
            CMedico cmedico = new CMedico();
            CConsultorio cconsultorio = new CConsultorio();
            CServicio cservicio = new CServicio();
            CHorario chorario = new CHorario();
            CFicha cficha = new CFicha();
            int dia_hoy, dia_horario, diferencia;
            TimeSpan hora_presentacion, hora_atencion;
            int nro_ficha;
            String url_datos_ficha;
            try
            {
                
                 // Order matters: the afiliado must be loaded before the titular and the schedule,
                 // which use its afafiTitular and afafiTipoAfiliado.
                 especialialidad= cespecialidad.buscar(codigo_especialidad);
                 medico = cmedico.buscar(codigo_medico);
                 afiliado = cafiliado.buscar(codigo_afiliado);
                 // The person is looked up with the afiliado code itself.
                 persona = cpersona.buscar(codigo_afiliado);
                 titular = ctitular.buscar(afiliado.afafiTitular);
                // The doctor code comes from the loaded Medico rather than the query string, and
                // the afiliado's type picks the "E" or "A" schedule.
                horario = chorario.buscar(consultorio_c, medico.fimeCodigo, dia_, turno_, afiliado.afafiTipoAfiliado);
                consultorio = cconsultorio.buscar(consultorio_c);
                dia_hoy = (int)DateTime.Now.DayOfWeek;
                dia_horario = horario.fihoDia;
                diferencia =dia_horario- dia_hoy;
                // Presentation time and ficha number are both generated from the same schedule,
                // specialty and requested date; the attention time is simply the schedule's start
                // hour.
                hora_presentacion = cficha.generar_horapresentacion(horario,especialialidad.fiespCodigo,fecha_solicitud_);
                hora_atencion = horario.fihoHoraI;
                nro_ficha = cficha.generar_nro_ficha(horario, especialialidad.fiespCodigo, fecha_solicitud_);
                // Session is written only after every lookup above has succeeded.
                afiliado_ = afiliado;
                persona_ = persona;
                medico_ = medico;
                especialidad_ = especialialidad;
                horario_ = horario;
                consultorio_ = consultorio;
                titular_ = titular;
                hora_atencion_ = hora_atencion;
                hora_presentacion_ = hora_presentacion;
                nro_ficha_ = nro_ficha;
                // Attention and presentation dates get the same value: the date
                // VariablesEstaticas.OBTENER_FECHA_POR_DIA gives for the schedule's day, not the
                // requested date.
                fecha_atencion_=VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia);
                fecha_presentacion_ = VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia);

                // The URL carries the codes of the loaded entities, not the raw query values, and
                // btnEmitirFicha_Click redirects to it unchanged.
                url_datos_ficha = "~/Presentacion/frmEmitirFicha.aspx?_afiliado=" + afiliado_.afafiCodigo + "&_especialidad=" + especialidad_.fiespCodigo + "&_medico=" + medico_.fimeCodigo + "&_consultorio=" + consultorio_.ficonCodigo +
                                "&_dia=" + horario_.fihoDia + "&_turno=" + horario_.fihoTurno + "&fecha_sol=" + fecha_solicitud_.ToString("dd/MM/yyyy");

                Session["url_datos_ficha"] = url_datos_ficha;
                Session["afiliado"] = afiliado_;
                Session["horario"] = horario_;
                
            }
            catch (Exception ex)
            {
                // On a lookup failure the message is shown and Session keeps the empty objects
                // from crear_variables.
                Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);

            }

        }

        /// <summary>
        /// Standalone helper returning the Persona that CPersona.buscar yields for a code.
        /// </summary>
        public Persona buscar_persona(int codigo_persona)
        {
            Persona persona = new Persona();
            CPersona cpersona = new CPersona();
            persona = cpersona.buscar(codigo_persona);
            return persona;
        }

        /// <summary>
        /// Checks run in order: patient limits, then schedule window and slots, then the per-doctor
        /// limit. The first failure stops the chain, and the redirect uses the URL saved by the
        /// first load.
        /// </summary>
        protected void btnEmitirFicha_Click(object sender, EventArgs e)
        {
            Afiliado afiliado;
            Horario horario;
            String url_datos_ficha;
            Control.Error error;
            try
            {
                afiliado = new Afiliado();
                // The new objects are immediately replaced by the Session values, so a missing
                // entry leaves these null and the property access below throws into the catch.
                afiliado = afiliado_;
                horario = new Horario();
                horario = horario_;
                
                if (es_valido_datos_paciente(afiliado.afafiCodigo, afiliado.afafiMatricula))// VALIDAR DATOS DEL AFILIADO (paciente)
                {
                    if (validar_horario_listado(horario))
                    {
                        // The afiliado's own code is passed as the titular argument.
                        if (validar_horario(afiliado_.afafiCodigo, medico_.fimeCodigo))
                        {
                            url_datos_ficha = (string)Session["url_datos_ficha"];
                            Response.Redirect(url_datos_ficha);
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);

            }
        }
        protected void btnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("~/Presentacion/frmIniciarSession.aspx");
        }
        /// <summary>
        /// True only when the window check passes and both web and system availability are at least
        /// 1. A closed window or no free slots returns false without a message; an exception is
        /// reported and also returns false.
        /// </summary>
        public bool validar_horario_listado(Horario horario)
        {
            bool retorno = false;
            CHorario chorario;
            int cupos_disponibles_web, cupos_disponibles_sistema;
            Control.Error error;
            try
            {
                chorario = new CHorario();
                if (chorario.horario_cumple_fechahora_solicitud_fichas_normal(horario, fecha_solicitud_))//para lugar fecha actual y horario actual

                {
                    // Web availability is checked for the presentation date, and system
                    // availability for the requested date.
                    cupos_disponibles_web = chorario.cupos_disponibles_horario_web(horario,especialidad_.fiespCodigo,fecha_presentacion_);
                    cupos_disponibles_sistema = chorario.cupos_disponibles_horario_sistema(horario, especialidad_.fiespCodigo, fecha_solicitud_);
                    if (!(cupos_disponibles_web < 1 || cupos_disponibles_sistema<1))
                    {
                        return true;
                    }
                }
             
                return retorno;
            }
            catch (Exception ex)
            {
                error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return retorno;

            }


        }

        /// <summary>
        /// Rejects when the fichas already counted for this afiliado and doctor on the requested
        /// date reach the FICHASPARAUNMEDICO parameter.
        /// </summary>
        public bool validar_horario(int titular, int medico)
        {
            bool retorno = true;
            Ficha ficha;
            CFicha cficha;
            Parametros parametro;
            CParametros cparametro;
            int valor;
            Control.Error error;
            try
            {
                ficha = new Ficha();
                cficha = new CFicha();
                parametro = new Parametros();
                cparametro = new CParametros();
                // The limit is parsed as an integer; with a value of 1, one existing ficha with
                // the doctor already blocks another.
                valor= Convert.ToInt32(cparametro.obtener_parametro(VariablesEstaticas.FICHASPARAUNMEDICO).fipaValor);
                if (cficha.cantidad_fichas_beneficiario_por_medico(titular, fecha_solicitud_, medico) >= valor)
                {
                    error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "El asegurado ya tiene "+valor+" ficha con el mismo médico, porfavor seleccione otro.";
                    listListaErrores.Add(error);
                    this.MostrarMensaje(listListaErrores);
                    return false;
                }

            }
            catch (Exception ex)
            {
                error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return retorno;

            }
            return retorno;
        }

        /// <summary>
        /// Checks, in order, that the afiliado exists, the matricula matches, and the credential is
        /// valid for the date. It then checks that the afiliado's own ficha count is below the
        /// limit and, for a non-titular, that the titular's family group is below its limit. Each
        /// failure shows its own message and returns false.
        /// </summary>
        public bool es_valido_datos_paciente(int codigo_paciente, string matricula_paciente)
        {
            bool retorno = true;
            Afiliado afiliado = new Afiliado();
            CAfiliado cafiliado = new CAfiliado();
            Ficha ficha;
            CFicha cficha;
            Parametros parametro;
            CParametros cparametro;
            int cantidad_asegurado, cantidad_titular;
            int fichasasegurado, fichasgrupofamiliar;
            Control.Error error;
            try
            {
                afiliado=cafiliado.buscar(codigo_paciente);
                ficha = new Ficha();
                cficha = new CFicha();
                parametro = new Parametros();
                cparametro = new CParametros();
                // Counts and limits are fetched before the existence check, so a failure in any of
                // them is reported through the catch rather than as "No existe Afiliado".
                cantidad_asegurado = cficha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha_solicitud_);
                cantidad_titular = cficha.cantidad_fichas_beneficiario(afiliado.afafiTitular, fecha_solicitud_);
                fichasasegurado=Convert.ToInt32(cparametro.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                fichasgrupofamiliar = Convert.ToInt32(cparametro.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);
                
                if (cafiliado.existe_afiliado(codigo_paciente))
                {
                    if (cafiliado.matricula_es_valido(matricula_paciente, codigo_paciente))
                    {
                        if (cafiliado.credencial_es_vigente(codigo_paciente, fecha_solicitud_))
                        {
                            // Example: with FICHASPORASEGURADO set to 1, a count of 0 passes and a
                            // count of 1 is rejected.
                            if (cantidad_asegurado < fichasasegurado)
                            {
                                // es_titular takes no arguments and is called on the same
                                // CAfiliado used for the lookups above; titulares skip the
                                // family-group limit.
                                if (!cafiliado.es_titular())
                                {
                                    // The group limit is reached at equality: with a limit of 3
                                    // and 3 fichas counted for the titular's group, the request is
                                    // rejected.
                                    if (cantidad_titular >= fichasgrupofamiliar)
                                    {
                                        error = new Control.Error();
                                        error.mensaje = "El Grupo Familiar del Titular ya tiene " + fichasgrupofamiliar + " fichas para el " + fecha_solicitud_.ToString("dd/MM/yyyy");
                                        listListaErrores.Add(error);
                                        this.MostrarMensaje(listListaErrores);
                                        return false;
                                    }

                                }

                            }
                            else
                            {
                                error = new Control.Error();
                                error.mensaje = "El Asegurado ya tiene "+fichasasegurado+"  ficha para el " + fecha_solicitud_.ToString("dd/MM/yyyy");
                                listListaErrores.Add(error);
                                this.MostrarMensaje(listListaErrores);
                                return false;
                            }

                        }
                        else
                        {
                            error = new Control.Error();
                            error.mensaje = "Contrato no vigente";
                            listListaErrores.Add(error);
                            this.MostrarMensaje(listListaErrores);
                            return false;
                        }
                    }
                    else
                    {

                        error = new Control.Error();
                        error.mensaje = "Matrícula o contraseña no Válida";
                        listListaErrores.Add(error);
                        this.MostrarMensaje(listListaErrores);
                        return false;

                    }

                }
                else
                {

                    error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "No existe Afiliado";
                    listListaErrores.Add(error);
                    this.MostrarMensaje(listListaErrores);
                    return false;

                }


                return retorno;
            }
            catch (Exception ex)
            {
                error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return false;

            }
        }

        #region MOSTRAR MENSAJES
        /// <summary>
        /// Registers a startup script that calls jAlert with the text
        /// VariablesEstaticas.ConvertirAcadena builds from the error list; the script key is the
        /// same fixed string on every call.
        /// </summary>
        public void MostrarMensaje(List<Control.Error> errores)
        {
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Debe Seleccionar una Especialidad", "jAlert('" + VariablesEstaticas.ConvertirAcadena(errores) + "', 'Mensaje');", true);

        }

        #endregion
    }
}
