/*
 * Lets an affiliate pick a medical specialty and, when every rule passes, sends them on to the
 * schedule page for the chosen date. Each request rebuilds the error list and reloads the
 * affiliate named by the afiliado query value; the first load also fills the date box and the
 * specialty radio list. The Next button runs validar_fecha, then validar_especialidad, then
 * es_valido_fichasolic_asegurado, stopping at the first false, and only then redirects to
 * frmHorarios. A failing check appends a message to listListaErrores and shows the list through
 * MostrarMensaje. Several checks reread the TipoHorarioInternet parameter: DIA makes them use
 * today, otherwise the typed date is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
//Libs
using System.Web.Services;
using Fichas.Control;
using Fichas.Control.Afiliados;
using Fichas.Control.Fichas;
using Fichas.Control.Administracion;
using Fichas.Datos.Administracion;
using Fichas.Control.Tools;
using Fichas.Datos;
using Fichas.Datos.Afiliados;
using Fichas.Datos.Fichas;

namespace Fichas.Presentacion
{
    public partial class frmEspecialidad : System.Web.UI.Page
    {
        /// <summary>
        /// Collects the messages of failed checks during one request; MostrarMensaje shows the
        /// whole list, not only the newest entry.
        /// </summary>
        public List<Fichas.Control.Error> listListaErrores;
        /// <summary>
        /// Reloaded on every request by crear_variables; hay_horarios_disponibles_por_especialidad
        /// reads its afafiTipoAfiliado.
        /// </summary>
        public Fichas.Datos.Afiliados.Afiliado afiliado_;
        public Fichas.Datos.Administracion.Persona persona_;
        /// <summary>
        /// Set to the current time only by iniciar_datos when the schedule mode is not NORMAL.
        /// </summary>
        public DateTime fecha_solicitd;

        /// <summary>
        /// crear_variables runs on postbacks too, because page fields do not survive between
        /// requests and the button handler needs the error list and afiliado_.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            crear_variables();
            if (!IsPostBack)
            {
                iniciar_datos();
                listar_especialidades_rbutton();
            }
        }
        public void crear_variables()
        {
            listListaErrores = new List<Control.Error>();
            afiliado_ = new Fichas.Datos.Afiliados.Afiliado();

            persona_ = new Fichas.Datos.Administracion.Persona();

            CAfiliado control_afiliado = new CAfiliado();

            CPersona control_persona = new CPersona();


            // A missing afiliado value converts to 0, while non-numeric text throws; the code is
            // then written into txt_afiliado, which btnSiguiente_Click reads back.
            int afiliado = Convert.ToInt32(Request.QueryString["afiliado"]);

            txt_afiliado.Text = Convert.ToString(afiliado);
            

            afiliado_ = control_afiliado.buscar(afiliado);
            persona_ = control_persona.buscar(afiliado);

        }
        public void iniciar_datos()
        {
            Parametros parametro = new Parametros();
            CParametros control_parametro = new CParametros();
            // In NORMAL mode the requested date comes from the fechaconsulta query value; later
            // checks swap in today only when the mode is DIA, so any other value keeps using the
            // text box.
            parametro = control_parametro.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.TIPOHORARIOINTERNET);

            if (parametro.fipaValor == Fichas.Control.Tools.VariablesEstaticas.NORMAL)
            {
                txtFecha.Text = Request.QueryString["fechaconsulta"];
            }
            else
            {
                //aqui es fuera de los horarios de las fichas o que debe repartir a la primera hora
                fecha_solicitd = DateTime.Now;
                
            }





        }
        /// <summary>
        /// On failure the error is shown and an empty list is returned, so the radio list simply
        /// stays empty.
        /// </summary>
        public List<Especialidad> listar_especialidades()
        {
            List<Especialidad> lista = new List<Especialidad>();
            try
            {
                CEspecialidad control_especialidad = new CEspecialidad();
                lista = control_especialidad.listar();
                return lista;
            }
            catch (Exception ex)
            {
                Fichas.Control.Error error = new Control.Error();
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return lista;
            }
        }

        public void listar_especialidades_rbutton()
        {
            try
            {
                List<Especialidad> lista = new List<Especialidad>();

                lista = listar_especialidades();
                // Clearing first keeps items from piling up; Page_Load calls this only on the
                // first load and the items then persist in view state across postbacks.
                rbtEspecialidades.Items.Clear();

                if (lista != null && lista.Count > 0)
                {
                    for (int x = 0; x < lista.Count(); x++)
                    {
                        ListItem item = new ListItem();
                        // The item value is the specialty code, which validar_especialidad,
                        // validarLimiteEspecialidades and the redirect read back through
                        // SelectedValue.
                        item.Value = Convert.ToString(lista[x].fiespCodigo);
                        item.Text =lista[x].fiespDescripcion;

                        rbtEspecialidades.Items.Add(item);
                    }

                }

            }
            catch (Exception ex)
            {
                Fichas.Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);

            }
        }
        /// <summary>
        /// Checks run in a fixed order (schedules, pediatric age, gynecology sex, penalty,
        /// specialty limit) and the first failure records its message and returns false; true means
        /// all passed.
        /// </summary>
        public bool validar_especialidad(int codigo_persona)
        {
            bool paso = true;
            Fichas.Datos.Fichas.Especialidad especialidad = new Especialidad();
            CEspecialidad control_especialidad = new CEspecialidad();

            // Both sides of the OR test the same thing, so the branch is taken whenever any item
            // is selected.
            if (rbtEspecialidades.SelectedValue != "" || rbtEspecialidades.SelectedValue != "")
            {
                // es_pediatria and esGinecologia take no argument and are asked of the same
                // CEspecialidad instance that just ran buscar here.
                especialidad = control_especialidad.buscar(Convert.ToInt32(rbtEspecialidades.SelectedValue.Trim()));
                if (hay_horarios_disponibles_por_especialidad(especialidad))
                {
                    //esto es para validar la edad del paciente para la especialidad de pediatria
                    if (control_especialidad.es_pediatria())
                    {
                        if (!control_especialidad.afiliado_tiene_acceso_apediatria(codigo_persona))
                        {
                            Fichas.Control.Error error = new Control.Error();
                            error.codigo = 1;
                            error.mensaje = "Paciente mayor de edad, visite medico general";
                            listListaErrores.Add(error);
                            MostrarMensaje(listListaErrores);
                            return false;
                        }
                    }
                    //validar para que los paciente masculino no puedan ser atendidos por ginecologia
                    if (control_especialidad.esGinecologia() && pacienteEsVaron(codigo_persona) )
                    {
                        Fichas.Control.Error error = new Control.Error();
                        error.codigo = 1;
                        error.mensaje = "Paciente sexo Masculino no puede seleccionar esta especialidad";
                        listListaErrores.Add(error);
                        MostrarMensaje(listListaErrores);
                        return false;
                    }
                    //Metodo que valida si la persona tiene penalizacion para sacar ficha
                    if (!validarPenalizacion(codigo_persona))
                    {
                        Fichas.Control.Error error = new Control.Error();
                        error.codigo = 1;
                        error.mensaje = "No puede obtener ficha hasta no transcurridos los dias de penalizacion por inasistencia a la ultima Ficha";
                        listListaErrores.Add(error);
                        MostrarMensaje(listListaErrores);
                        return false;
                    }
                    //Metodo que valida la cantidad de especialidades por las que puede tomar ficha en un lapso de tiempo
                    if (!validarLimiteEspecialidades(codigo_persona,especialidad.fiespCodigo))
                    {
                        Fichas.Control.Error error = new Control.Error();
                        error.codigo = 1;
                        error.mensaje = "No puede obtener ficha de esta especialidad, hasta no transcurridos los dias limite de la ultima Ficha";
                        listListaErrores.Add(error);
                        MostrarMensaje(listListaErrores);
                        return false;
                    }
                }
                else
                {
                    Fichas.Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "No existen Horarios Disponibles para "+especialidad.fiespDescripcion;
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                    return false;
                }
            }
            else
            {
                Fichas.Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = "Debe Seleccionar una Especialidad";
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return false;
            }
            return paso;
        }

        /// <summary>
        /// Builds an Afiliado with only afafiCodigo set and asks it for sexo(); any code other than
        /// 3 gives false.
        /// </summary>
        public bool pacienteEsVaron(int codigo_persona){
            bool pasa = false;
            Fichas.Datos.Afiliados.Afiliado afiliado =new Fichas.Datos.Afiliados.Afiliado();
            afiliado.afafiCodigo = codigo_persona;
            int codigoSexo = afiliado.sexo();

            //codigoSexo = 3 corrresponde a codigo varon
            if (codigoSexo ==3)
                pasa = true;
            return pasa;
        }

        /// <summary>
        /// Returns true when there is no previous ficha, when at least Penalizacion days have
        /// passed since it, or when its fifiEstado is N. Example: penalty 3 and a last ficha two
        /// days before the reference date give ts.Days 2, so it passes only if fifiEstado is N.
        /// </summary>
        public bool validarPenalizacion(int codigo_persona)
        {
            DateTime fecha;            
            bool pasa = false;
            Fichas.Control.Fichas.CFicha controlfichas = new CFicha();
            Fichas.Control.Fichas.CParametros control_parametro = new CParametros();
            int diasPenalizacion = Convert.ToInt32(control_parametro.obtenerValorParametro("Penalizacion").ToString());
            //obtengo ultima ficha
            Fichas.Datos.Fichas.Ficha ultimaficha = controlfichas.obtener_ultima_ficha(codigo_persona);
            if(ultimaficha != null)
            {
                string fecha1 = txtFecha.Text.Trim();
                Fichas.Datos.Fichas.Parametros parametro = new Parametros();
                parametro = control_parametro.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.TIPOHORARIOINTERNET);

                // The reference date is now in DIA mode, otherwise the typed date at midnight;
                // validar_fecha has already checked that text against dd/MM/yyyy when this is
                // reached from btnSiguiente_Click.
                if (parametro.fipaValor == Fichas.Control.Tools.VariablesEstaticas.DIA)
                    fecha = System.DateTime.Now;
                else
                    fecha = DateTime.ParseExact(fecha1, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                // ts.Days counts whole days and drops the remainder, so 2 days 23 hours counts as
                // 2.
                TimeSpan ts = fecha - ultimaficha.fifiFecha;

                //aqui pregunto 
                if (ts.Days >= diasPenalizacion)
                {
                    //no tiene penalizadion, por lo tanto puede ver fichas
                    pasa = true;
                }
                else
                    //si la pregunto si la ultima ficha no tuvo inasistencia
                    if (ultimaficha.fifiEstado == "N")
                        //significa que la ultima ficha no tuvo inasistencia por parte de la persona
                        pasa = true;
            }
            else
            {
                pasa = true;
            }

            return pasa;
        }

        //metodo que valida la cantidad de especialidades por las que puede tomar ficha en un lapso de tiempo
        public bool validarLimiteEspecialidades(int codigo_persona, int cod_especialidad) {
            // Within LimiteEspecialidades days of the last ficha, only the same specialty is
            // allowed unless either the selected or the previous specialty is listed in
            // ExcepcionLimiteEspecialidades.
            DateTime fecha;
            int especialidad;
            bool pasa = false;
            Fichas.Control.Fichas.CFicha control_fichas = new CFicha();
            Fichas.Control.Fichas.CParametros control_parametro = new CParametros();
            int diasLimiteEspecialididades = Convert.ToInt32(control_parametro.obtenerValorParametro("LimiteEspecialidades").ToString());
            //obtengo codigo de la ultima especialidad de la ultima ficha
            especialidad = control_fichas.obtenerUltimaEspecialidadFicha(codigo_persona);
            //obtengo fecha en la que se tomo la ultima ficha
            DateTime fechaUltimaFicha = control_fichas.obtenerUltimaFechaFicha(codigo_persona);
            // The parameter holds comma-separated codes and is wrapped in brackets so
            // JavaScriptSerializer can read it as a JSON int array, e.g. 3,7 becomes [3,7]; an
            // empty value gives an empty array.
            string cadenaEspecialidadesExcepcion = "["+control_parametro.obtenerValorParametro("ExcepcionLimiteEspecialidades").ToString() + "]";
            int[] especialidadesExcepcion={};
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            especialidadesExcepcion = js.Deserialize<int[]>(cadenaEspecialidadesExcepcion);
            //validaciones de fechas
            Fichas.Datos.Fichas.Parametros parametro = new Parametros();
            Fichas.Control.Fichas.CParametros control_parametro2 = new CParametros();
            string fecha1 = txtFecha.Text.Trim();

            parametro = control_parametro2.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.TIPOHORARIOINTERNET);

            // Same reference-date rule as validarPenalizacion: now in DIA mode, otherwise the
            // typed date.
            if (parametro.fipaValor == Fichas.Control.Tools.VariablesEstaticas.DIA)
                fecha = System.DateTime.Now;
            else
                fecha = DateTime.ParseExact(fecha1, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // Example: limit 30, last ficha of specialty 4 ten days ago, exceptions [7]: choosing
            // 4 or 7 passes, choosing 5 fails; once 30 days have passed any choice passes.
            TimeSpan ts = fecha - fechaUltimaFicha;

            //aqui pregunto 
            if (ts.Days >= diasLimiteEspecialididades)
            {
                //ya transcurrieron los dias limite, por lo tanto puede ver fichas
                pasa = true;
            }
            else {

                //dentro de los dias limite solo puede obtener ficha de la misma especialidad, o si una de las dos esta en la excepcion
                if (!(especialidad != Convert.ToInt32(rbtEspecialidades.SelectedValue.Trim())
                    && !especialidadesExcepcion.Contains(Convert.ToInt32(rbtEspecialidades.SelectedValue.Trim()))
                    && !especialidadesExcepcion.Contains(especialidad)))
                {
                    pasa = true;
                }
            }
            return pasa;
            }

        /// <summary>
        /// In DIA mode the text box is ignored and today's date is checked, so this passes;
        /// otherwise the box must hold exactly 10 characters matching dd/MM/yyyy.
        /// </summary>
        public bool validar_fecha()
        {
            bool paso = true;

            Fichas.Datos.Fichas.Parametros parametro = new Parametros();
            Fichas.Control.Fichas.CParametros control_parametro = new CParametros();

            String fecha1 = txtFecha.Text.Trim();

            parametro = control_parametro.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.TIPOHORARIOINTERNET);

            if (parametro.fipaValor == Fichas.Control.Tools.VariablesEstaticas.DIA)
            {
                fecha1 = System.DateTime.Now.ToString("dd/MM/yyyy");
            }

            // Empty or wrong-length text gets Fecha no valida, while ten characters that do not
            // parse get the format message.
            if (fecha1 != "" && fecha1.Length == 10)
            {
                if (!Fichas.Control.Tools.VariablesEstaticas.VALIDAR_FORMATO_FECHA(fecha1, "dd/MM/yyyy"))
                {
                    Fichas.Control.Error error = new Control.Error();
                    error.codigo = 1;
                    error.mensaje = "Formato de Fecha no Valido";
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                    return false;
                }

            }
            else
            {
                Fichas.Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = "Fecha no valida";
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return false;

            }

            return paso;
        }

        /// <summary>
        /// Runs the date, specialty and quota checks in that order, each one showing its own
        /// message on failure, and redirects only when all pass.
        /// </summary>
        protected void btnSiguiente_Click(object sender, EventArgs e)
        {
            string codigo_paciente = txt_afiliado.Text.Trim();
            Fichas.Datos.Afiliados.Afiliado afiliado = new Fichas.Datos.Afiliados.Afiliado();
            CAfiliado control_afiliado = new CAfiliado();

            // The affiliate is reloaded here for afafiCodigo and afafiMatricula; the check methods
            // below take the text-box code directly.
            afiliado = control_afiliado.buscar(Convert.ToInt32(codigo_paciente));

            if (validar_fecha())
            {
                if (validar_especialidad(Convert.ToInt32(codigo_paciente)))
                {
                    // Only NORMAL mode uses the typed date; any other mode requests today's date
                    // with no time part.
                    DateTime fecha_solicitud = DateTime.Now.Date;
                    Fichas.Datos.Fichas.Parametros parametro = new Parametros();
                    Fichas.Control.Fichas.CParametros control_parametro = new CParametros();
                    parametro = control_parametro.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.TIPOHORARIOINTERNET);

                    if (parametro.fipaValor == Fichas.Control.Tools.VariablesEstaticas.NORMAL)
                    {

                        // Convert.ToDateTime parses with the current culture, unlike the fixed
                        // dd/MM/yyyy pattern used in the validators.
                        fecha_solicitud = Convert.ToDateTime(txtFecha.Text.Trim());
                    }

                    if (es_valido_fichasolic_asegurado(afiliado.afafiCodigo, afiliado.afafiMatricula, fecha_solicitud))
                    {
                        //Redireccionar
                        string especialidad = rbtEspecialidades.SelectedValue.Trim();
                        string afiliado_ = Convert.ToString(codigo_paciente);

                        // fecha_solicitud is appended through DateTime's default string form, so
                        // frmHorarios receives it in the current culture's format with a time
                        // part.
                        string ruta = "~/Presentacion/frmHorarios.aspx?especialidad=" + especialidad + "&afiliado=" + afiliado_ + "&fecha=" + fecha_solicitud;
                        Page.Response.Redirect(ruta);
                    }
                }

            }
        }

        /// <summary>
        /// Titular (T) and beneficiary (B) affiliates look up schedules of type A, all others type
        /// E, for today's weekday rather than the requested date; a null or empty result gives
        /// false.
        /// </summary>
        public bool hay_horarios_disponibles_por_especialidad(Fichas.Datos.Fichas.Especialidad especialidad)
        {
            bool paso = true;
            List<Fichas.Datos.Fichas.Horario> horarios = new List<Datos.Fichas.Horario>();

            try
            {
                Fichas.Control.Fichas.CHorario control_horario = new CHorario();
                string tipo_afiliado = "";
                if (afiliado_.afafiTipoAfiliado == "T" || afiliado_.afafiTipoAfiliado == "B")
                {
                    tipo_afiliado = "A";
                }
                else {
                    tipo_afiliado = "E";
                }
                horarios = control_horario.obtener_horarios_por_especialidad(especialidad.fiespCodigo,(int)DateTime.Today.DayOfWeek,tipo_afiliado);
                
                if (horarios == null || horarios.Count <= 0)
                {
                    return false;
                }


            }
            catch (Exception ex)
            {
                Fichas.Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return false;

            }

            return paso;
        }

        /// <summary>
        /// Reads the patient's ficha count for the date and the count for the titular's family
        /// group, then compares them with the FichasPorAsegurado and FichasPorGrupoFamiliar
        /// parameters. The patient must be below the individual limit; only when es_titular() is
        /// false must the group also be below its limit. Example: limits 1 and 3, a beneficiary
        /// with no ficha whose group already has 3 is rejected with the group message.
        /// </summary>
        public bool es_valido_fichasolic_asegurado(int codigo_paciente, string matricula_paciente, DateTime fecha)
        {
            bool paso = true;

            Fichas.Datos.Afiliados.Afiliado afil = new Fichas.Datos.Afiliados.Afiliado();
            CAfiliado cont_afil = new CAfiliado();

            Fichas.Datos.Fichas.Ficha fic = new Fichas.Datos.Fichas.Ficha();
            CFicha cont_fic = new CFicha();
            
            Parametros paramtrs = new Parametros();
            CParametros cont_paramtrs = new CParametros();
            
            try
            {
                afil = cont_afil.buscar(codigo_paciente);

                int cantidad_fichas_t = cont_fic.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);

                int cantidad_fichas_g = cont_fic.cantidad_fichas_beneficiario(afil.afafiTitular, fecha);

                // A non-numeric parameter value makes Convert.ToInt32 throw, which the catch below
                // turns into an alert and a false result.
                int f_a = Convert.ToInt32(cont_paramtrs.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                int f_g = Convert.ToInt32(cont_paramtrs.obtener_parametro(Fichas.Control.Tools.VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);

                if (cantidad_fichas_t < f_a)
                {
                    // es_titular takes no argument and is asked of cont_afil after it ran buscar
                    // for this patient.
                    if (!cont_afil.es_titular())
                    { 
                        if (cantidad_fichas_g >= f_g)
                        {
                            Fichas.Control.Error error = new Control.Error();
                            error.mensaje = "El Grupo Familiar del Titular ya tiene " + f_g + " fichas para " + fecha.ToString("dd/MM/yyyy");
                            listListaErrores.Add(error);
                            MostrarMensaje(listListaErrores);
                            return false;
                        }
                    }
                }
                else
                {
                    Fichas.Control.Error error = new Control.Error();
                    error.mensaje = "El Asegurado  ya tiene " + f_a + " fichas para " + fecha.ToString("dd/MM/yyyy");
                    listListaErrores.Add(error);
                    MostrarMensaje(listListaErrores);
                    return false;
                }
            }
            catch (Exception ex) {
                Fichas.Control.Error error = new Control.Error();
                error.codigo = 1;
                error.mensaje = ex.Message;
                listListaErrores.Add(error);
                MostrarMensaje(listListaErrores);
                return false;
            }

            return paso;
        }
        public void MostrarMensaje(List<Fichas.Control.Error> errores)
        {
            // Registers a startup script that calls the page's jAlert with all messages joined by
            // ConvertirAcadena. The type and key are fixed, and ScriptManager ignores a second
            // registration with the same type and key in one request, so only the first call per
            // request produces an alert.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Debe Seleccionar una Especialidad", "jAlert('" + VariablesEstaticas.ConvertirAcadena(errores) + "', 'Mensaje');", true);
        }
    }
}
