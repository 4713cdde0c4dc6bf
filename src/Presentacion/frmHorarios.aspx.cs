/*
 * Schedules page for one affiliate and specialty. On every load, crear_variables reads the
 * afiliado, especialidad and fecha query values. It loads the matching affiliate, person and
 * specialty, stores the requested date in session and fills the titular and patient text boxes.
 * The instance helpers list the specialty's schedules, count web slots, and filter schedules by
 * the requested date and by remaining web and system slots. They turn exceptions into Error
 * entries that are shown through a jAlert startup script. validar_horario is a static,
 * session-enabled page method that, in a separate request, compares the affiliate's fichas with
 * one doctor on the stored date against a configured maximum.
 */
namespace Fichas.Presentacion
{
    using Fichas.Control;
    using Fichas.Control.Administracion;
    using Fichas.Control.Afiliados;
    using Fichas.Control.Fichas;
    using Fichas.Control.Tools;
    using Fichas.Datos.Administracion;
    using Fichas.Datos.Afiliados;
    using Fichas.Datos.Fichas;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public partial class frmHorarios : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form;

        protected System.Web.UI.ScriptManager ScriptManager1;

        protected System.Web.UI.WebControls.TextBox txtTitular;

        protected System.Web.UI.WebControls.TextBox txtPaciente;

        /// <summary>
        /// Recreated on every load by crear_variables, so helpers that add errors must run after
        /// Page_Load.
        /// </summary>
        public List<Error> listListaErrores;

        /// <summary>
        /// Loaded from the afiliado query value. obtener_horarios_por_especialidad reads its type
        /// to pick the schedule category.
        /// </summary>
        public Afiliado afiliado;

        public Persona persona;

        /// <summary>
        /// Loaded from the especialidad query value. Its code and description feed the schedule
        /// queries and error messages.
        /// </summary>
        public Especialidad especialidad;

        // En la sesion de cada usuario: la lee tambien el WebMethod validar_horario, que llega en otra peticion.
        public static DateTime fecha_solicitud { get { return Convert.ToDateTime(HttpContext.Current.Session["fecha_solicitud"]); } set { HttpContext.Current.Session["fecha_solicitud"] = value; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on postbacks as well, so every request re-reads the query string and overwrites
            // the session date.
            this.crear_variables();
        }

        public void crear_variables()
        {
            listListaErrores = new List<Error>();
            afiliado = new Afiliado();
            CAfiliado cAfiliado = new CAfiliado();
            // Convert.ToInt32 turns a missing parameter into 0, so the lookup then runs with code
            // 0.
            int codigo_afiliado = Convert.ToInt32(this.Request.QueryString["afiliado"]);
            afiliado = cAfiliado.buscar(codigo_afiliado);
            persona = new Persona();
            CPersona cPersona = new CPersona();
            // The person is looked up with the same code as the affiliate.
            persona = cPersona.buscar(codigo_afiliado);
            especialidad = new Especialidad();
            CEspecialidad cEspecialidad = new CEspecialidad();
            int codigo_especialidad = Convert.ToInt32(this.Request.QueryString["especialidad"]);
            especialidad = cEspecialidad.buscar(codigo_especialidad);
            // Clearing first means that if the conversion below throws on a malformed date, the
            // session holds DateTime.MinValue instead of a date from an earlier request. A missing
            // fecha also converts to DateTime.MinValue.
            fecha_solicitud = default(DateTime);
            fecha_solicitud = Convert.ToDateTime(this.Request.QueryString["fecha"]);
            this.txtTitular.Text = Convert.ToString(afiliado.afafiTitular);
            this.txtPaciente.Text = Convert.ToString(afiliado.afafiCodigo);
        }

        public List<Horario> obtener_horarios_por_especialidad()
        {
            List<Horario> horarios = new List<Horario>();
            try
            {
                CHorario cHorario = new CHorario();
                string tipoafiliado = "";
                // Types "T" and "B" map to category "A", and every other type, including null,
                // maps to "E".
                if (afiliado.afafiTipoAfiliado == "T" || afiliado.afafiTipoAfiliado == "B")
                {
                    tipoafiliado = "A";
                }
                else
                {
                    tipoafiliado = "E";
                }
                // The weekday comes from today's date, not from fecha_solicitud; DayOfWeek counts
                // Sunday as 0 through Saturday as 6.
                horarios = cHorario.obtener_horarios_por_especialidad(especialidad.fiespCodigo, (int)DateTime.Today.DayOfWeek, tipoafiliado);
                // Both null and empty results raise the message, yet the method still returns what
                // came back, which may be null.
                if (horarios == null || horarios.Count <= 0)
                {
                    Error error = new Error();
                    error.codigo = 1;
                    error.mensaje = "No existen Horarios Disponibles para " + especialidad.fiespDescripcion;
                    listListaErrores.Add(error);
                    this.MostrarMensaje(listListaErrores);
                    return horarios;
                }
                return horarios;
            }
            catch (Exception ex)
            {
                Error error = new Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return horarios;
            }
        }

        /// <summary>
        /// Static, so it has no page instance or fields. It depends on the session date that
        /// crear_variables stored in an earlier request of the same session.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static string validar_horario(string titular, string medico)
        {
            string result = "";
            try
            {
                Ficha ficha = new Ficha();
                CFicha cFicha = new CFicha();
                CParametros cParametros = new CParametros();
                // The limit is looked up by the description held in FICHASPARAUNMEDICO, and its
                // fipaValor must parse as an int.
                int fichas_por_medico = Convert.ToInt32(cParametros.obtener_parametro(VariablesEstaticas.FICHASPARAUNMEDICO).fipaValor);
                // A non-numeric titular or medico throws FormatException, and the catch below
                // returns its message as the result.
                int cantidad_fichas = cFicha.cantidad_fichas_beneficiario_por_medico(Convert.ToInt32(titular), fecha_solicitud, Convert.ToInt32(medico));
                // With a limit of 1 and one existing ficha with that doctor, the count reaches the
                // limit and a message is returned. An empty string means the doctor may be chosen.
                if (cantidad_fichas >= fichas_por_medico)
                {
                    result = "El asegurado ya tiene " + fichas_por_medico + " ficha con el mismo médico, porfavor seleccione otro.";
                }
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Counts web slots for the given date. On failure it shows the error and returns 0, the
        /// same value as a schedule with no free slots.
        /// </summary>
        public int obtener_cupos_disponibles_web(Horario horario_, DateTime fecha)
        {
            int result = 0;
            try
            {
                CHorario cHorario = new CHorario();
                result = cHorario.cupos_disponibles_horario_web(horario_, especialidad.fiespCodigo, fecha);
                return result;
            }
            catch (Exception ex)
            {
                Error error = new Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return result;
            }
        }

        public bool validar_horario_listado(Horario horario)
        {
            bool result = false;
            try
            {
                CHorario cHorario = new CHorario();
                // Schedules that fail the date and time rule for the requested date are rejected
                // before any slot counting.
                if (!cHorario.horario_cumple_fechahora_solicitud_fichas_normal(horario, fecha_solicitud))
                {
                    return result;
                }
                // Both counts use the date OBTENER_FECHA_POR_DIA gives for the schedule's weekday,
                // not fecha_solicitud. The schedule passes only if each count is at least 1; for
                // example, 2 web slots and 0 system slots gives false.
                int cupos_web = cHorario.cupos_disponibles_horario_web(horario, especialidad.fiespCodigo, VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia));
                int cupos_sistema = cHorario.cupos_disponibles_horario_sistema(horario, especialidad.fiespCodigo, VariablesEstaticas.OBTENER_FECHA_POR_DIA(horario.fihoDia));
                if (cupos_web >= 1 && cupos_sistema >= 1)
                {
                    return true;
                }
                return result;
            }
            catch (Exception ex)
            {
                Error error = new Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                this.MostrarMensaje(listListaErrores);
                return result;
            }
        }

        public void MostrarMensaje(List<Error> errores)
        {
            // All collected errors are joined into one alert. The script key is fixed, and
            // ScriptManager ignores a second registration with the same type and key, so only the
            // first call in a request emits an alert.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Debe Seleccionar una Especialidad", "jAlert('" + VariablesEstaticas.ConvertirAcadena(errores) + "', 'Mensaje');", true);
        }
    }
}
