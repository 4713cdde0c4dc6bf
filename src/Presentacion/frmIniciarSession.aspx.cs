/*
 * Code-behind for a web login page where an affiliate enters an identifier, a second credential
 * and a consultation date, and is sent on to the specialty page only if every eligibility check
 * passes. The click handler reads the project configuration to decide how the typed identifier is
 * looked up, resolves it to an internal affiliate code, and hands that code to
 * es_valido_datos_paciente. That method checks, in order: the affiliate exists, the credential
 * matches, the contract is current, and the per-person and per-family daily ticket limits are not
 * used up. Each failure, including any exception, is recorded in the shared listListaErrores and
 * turned into a false result rather than thrown. The other public validators repeat the same
 * chain, each with a fixed lookup key and credential type.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Fichas.Datos.Afiliados;
using Fichas.Control;
using Fichas.Control.Afiliados;
using Fichas.Control.Tools;
using Fichas.Control.Fichas;
using Fichas.Datos.Fichas;
using Fichas.Control.Administracion;

namespace Fichas.Presentacion
{
    public partial class frmIniciarSession : System.Web.UI.Page
    {
        /// <summary>
        /// Error collector shared by the click handler and every validator; each rejection adds
        /// exactly one entry before returning false. It is created fresh in Page_Load, so it only
        /// holds messages from the current request.
        /// </summary>
        public List<Fichas.Control.Error> listListaErrores;

        /// <summary>
        /// Runs on every request, first load and postback alike, before the button's click handler
        /// in the ASP.NET page lifecycle.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Must run before btnIngresar_Click1 or any validator, because they all call
            // listListaErrores.Add and the field is null until this assigns it.
            crear_variables();

            // Pre-fills the date only on the first load so that a date the user edited is not
            // overwritten on postback.
            if (!IsPostBack)
            {
                // Uses the same day/month/year pattern that the click handler later parses with
                // ParseExact, so the default value always parses.
                dttFecha.Text = System.DateTime.Today.ToString("dd/MM/yyyy");
            }
        }

        /// <summary>
        /// Replaces the error list with a new empty one, dropping any earlier entries.
        /// </summary>
        public void crear_variables()
        {
            listListaErrores = new List<Fichas.Control.Error>();
        }

        /// <summary>
        /// Resolves the typed identifier to an affiliate code, validates it for the chosen date,
        /// and redirects when valid; any exception from parsing, lookup or validation ends up as
        /// one entry in listListaErrores.
        /// </summary>
        protected void btnIngresar_Click1(object sender, EventArgs e)
        {
            try
            {
                int afafiCodigo = 0;
                bool valida = false;
                CAfiliado objAfiliado = new CAfiliado();
                String strID = txtafafiCodigo.Text.Trim();
                String strMatricula = txtafafiMatricula.Text.Trim();
                // The date is taken as typed (only trimmed) and is reused unchanged in the
                // redirect query string.
                String strFecha = dttFecha.Text.Trim();
                // ParseExact with the invariant culture accepts only two-digit day, two-digit
                // month and four-digit year separated by slashes; any other form throws
                // FormatException, which the catch below records.
                DateTime dttFechaConsulta = DateTime.ParseExact(strFecha, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                CTipoProyectoXML objProyecto = new CTipoProyectoXML();
                // The configured user type picks how txtafafiCodigo is read: as a reference code,
                // as a matrícula, or as the numeric internal code.
                String strTipoUsuario = objProyecto.obtenerTipoUsuario();
                switch (strTipoUsuario)
                {
                    case "CodRef":
                        // If a lookup returns null, reading afafiCodigo throws
                        // NullReferenceException, which is caught and recorded like any other
                        // failure.
                        afafiCodigo = objAfiliado.buscar_por_codigoreferencia(strID).afafiCodigo;
                        break;
                    case "MatSal":
                        afafiCodigo = objAfiliado.buscar_por_matricula(strID).afafiCodigo;
                        break;
                    case "CodSis":
                        // Convert.ToInt32 throws on non-numeric text, such as letters typed in the
                        // code box, so this branch only reaches the lookup for numeric input.
                        afafiCodigo = objAfiliado.buscar(Convert.ToInt32(strID)).afafiCodigo;
                        break;
                    
                    // An unrecognised configuration value leaves the code at 0, which
                    // es_valido_datos_paciente treats as "No existe Afiliado".
                    default:
                        afafiCodigo = 0;
                        break;
                }



                // The second text box is passed as the credential whatever its label says;
                // es_valido_datos_paciente decides from configuration whether it is compared with
                // the identification number or the matrícula.
                valida = es_valido_datos_paciente(afafiCodigo, strMatricula, dttFechaConsulta);
                if (valida)
                {
                    // The resolved internal code, not the typed identifier, is sent on. For
                    // example, code 42 with the date text as typed gives
                    // "?afiliado=42&fechaconsulta=" followed by that text.
                    Response.Redirect("~/Presentacion/frmEspecialidad.aspx?afiliado=" + afafiCodigo + "&fechaconsulta=" + strFecha);
                }
                else
                {
                    // On rejection nothing further happens here; the reason is already in
                    // listListaErrores from the validator.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; codigo is not set on this entry, unlike the
                // codigo = 1 entries added inside the validators.
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
            }
        }

        /// <summary>
        /// Eligibility check driven by configuration: receives an already-resolved internal code
        /// and returns true only if all checks pass. Each failing check adds one message and
        /// returns immediately, so at most one error is added per call. The credential check uses
        /// obtenerTipoClave, and the contract validity is checked against the requested date rather
        /// than today.
        /// </summary>
        public bool es_valido_datos_paciente(int codigo_paciente, string clave, DateTime fecha)
        {
            // Stays true throughout and is returned only when no check has returned false.
            bool e = true;
            int codigo_titular = 0;
            try
            {
                // 0 is the value the click handler uses for an unknown user type, so it is
                // rejected here as a missing affiliate without any lookup.
                if (codigo_paciente != 0)
                {
                    CAfiliado objAfiliado = new CAfiliado();
                    // The titular code is read before existe_afiliado runs; if buscar returns null
                    // here, the resulting exception is caught and reported as its message instead
                    // of "No existe Afiliado".
                    codigo_titular = objAfiliado.buscar(codigo_paciente).afafiTitular;

                    Ficha objFicha = new Ficha();
                    CFicha objControlFicha = new CFicha();
                    Parametros objParametroFicha = new Parametros();
                    CParametros objControlParametroFicha = new CParametros();
                    // The two ticket counts and both limits are loaded before the existence check,
                    // so a data or conversion failure here surfaces as an exception message even
                    // for an affiliate who would otherwise be rejected.
                    int cfichas_consulta_dia = objControlFicha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);
                    // The family count is queried by the titular's code, so every member of a
                    // group shares one family total for the date.
                    int cfichas_consulta_grupo_familiar = objControlFicha.cantidad_fichas_beneficiario(codigo_titular, fecha);
                    // Limits come from stored parameters; if fipaValor cannot be converted to an
                    // int, Convert.ToInt32 throws and the catch reports it.
                    int i_fichas_asegurado = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                    int i_fichas_grupo_familiar = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);


                    if (objAfiliado.existe_afiliado(codigo_paciente))
                    {
                        bool clave_valida = false;
                        CTipoProyectoXML objProyecto = new CTipoProyectoXML();
                        // The credential type is configured separately from the user type.
                        // "MatSal" appears in both switches: there it means look up by matrícula,
                        // here it means check the second field against the matrícula.
                        String strTipoUsuario = objProyecto.obtenerTipoClave();
                        switch (strTipoUsuario)
                        {
                            case "NumId":
                                clave_valida = objAfiliado.numeroidentificacion_es_valido(clave, codigo_paciente);
                                break;
                            case "MatSal":
                                clave_valida = objAfiliado.matricula_es_valido(clave, codigo_paciente);
                                break;
                            
                            // An unknown credential type makes every password fail, so a
                            // misconfigured project rejects all logins with "Contraseña no
                            // Válida".
                            default:
                                clave_valida = false;
                                break;
                        }




                        if (clave_valida)
                        {
                            // Contract validity is tested against the requested consultation date,
                            // so a contract ending before that date is rejected even if it is
                            // valid today.
                            if (objAfiliado.credencial_es_vigente(codigo_paciente, fecha))
                            {
                                // Strictly less than the limit: with a per-affiliate limit of 1, a
                                // count of 0 passes and a count of 1 is rejected with the message
                                // in the else branch.
                                if (cfichas_consulta_dia < i_fichas_asegurado)
                                {       
                                    // Reached or exceeded counts as full: with a family limit of 3
                                    // and 3 tickets already taken by the group, the request is
                                    // refused.
                                    if (cfichas_consulta_grupo_familiar >= i_fichas_grupo_familiar)
                                    {                                        
                                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                                        elemento.mensaje = "El Grupo Familiar del Titular ya tiene " + i_fichas_grupo_familiar + " fichas para el día";
                                        listListaErrores.Add(elemento);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                                    elemento.mensaje = "El Asegurado ya tiene " + i_fichas_asegurado + "  ficha para el día";
                                    listListaErrores.Add(elemento);
                                    return false;
                                }
                            }
                            else
                            {
                                Fichas.Control.Error elemento = new Fichas.Control.Error();
                                elemento.mensaje = "Contrato no vigente";
                                listListaErrores.Add(elemento);
                                return false;
                            }
                        }
                        else
                        {
                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                            elemento.mensaje = "Contraseña no Válida";
                            listListaErrores.Add(elemento);
                            return false;
                        }
                    }
                    else
                    {
                        // codigo = 1 marks the "not found" cases and the exception cases; the
                        // credential, contract and quota messages leave codigo untouched.
                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                        elemento.codigo = 1;
                        elemento.mensaje = "No existe Afiliado";
                        listListaErrores.Add(elemento);
                        return false;
                    }

                    // Reached only when every nested check passed, since each failing branch
                    // returns false itself.
                    return e;
                }
                else
                {
                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                    elemento.codigo = 1;
                    elemento.mensaje = "No existe Afiliado";
                    listListaErrores.Add(elemento);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the chain, from lookups, counts or parameter conversion,
                // becomes a false result with codigo 1 and the exception text.
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.codigo = 1;
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
                return false;
            }
        }
        



        /// <summary>
        /// Variant that takes the internal code directly and always compares the second credential
        /// with the matrícula. Unlike es_valido_datos_paciente, it tests contract validity against
        /// today's date, and it applies the family limit only when es_titular() returns false.
        /// </summary>
        public bool es_valido_datos_paciente_por_codigo_y_matricula(int codigo_paciente, string matricula_paciente, DateTime fecha)
        {
            bool e = true;
            Afiliado objDatoAfiliado = new Afiliado();
            CAfiliado objAfiliado = new CAfiliado();
            try
            {
                // A null result from buscar is handled explicitly here, producing "No existe
                // Afiliado" instead of an exception message.
                objDatoAfiliado = objAfiliado.buscar(codigo_paciente);
                if (objDatoAfiliado != null)
                {
                    int codigo_titular = objDatoAfiliado.afafiTitular;

                    Ficha objFicha = new Ficha();
                    CFicha objControlFicha = new CFicha();
                    Parametros objParametroFicha = new Parametros();
                    CParametros objControlParametroFicha = new CParametros();
                    int cfichas_consulta_dia = objControlFicha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);
                    int cfichas_consulta_grupo_familiar = objControlFicha.cantidad_fichas_beneficiario(codigo_titular, fecha);
                    int i_fichas_asegurado = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                    int i_fichas_grupo_familiar = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);


                    if (objAfiliado.existe_afiliado(codigo_paciente))
                    {
                        if (objAfiliado.matricula_es_valido(matricula_paciente, codigo_paciente))
                        {
                            // System.DateTime.Today is used here, not the fecha parameter, so a
                            // future consultation date is checked against today's contract status
                            // while the ticket counts still use fecha.
                            if (objAfiliado.credencial_es_vigente(codigo_paciente, System.DateTime.Today))
                            {
                                if (cfichas_consulta_dia < i_fichas_asegurado)
                                {
                                    // es_titular is called on the CAfiliado instance with no
                                    // argument, so its answer depends on state inside that object,
                                    // not on codigo_paciente here. When it returns true, the
                                    // family limit is skipped and only the per-affiliate limit
                                    // applies.
                                    if (!objAfiliado.es_titular())
                                    {
                                        if (cfichas_consulta_grupo_familiar >= i_fichas_grupo_familiar)
                                        {
                                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                                            elemento.mensaje = "El Grupo Familiar del Titular ya tiene " + i_fichas_grupo_familiar + " fichas para el día";
                                            listListaErrores.Add(elemento);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                                    elemento.mensaje = "El Asegurado ya tiene " + i_fichas_asegurado + "  ficha para el día";
                                    listListaErrores.Add(elemento);
                                    return false;
                                }
                            }
                            else
                            {
                                Fichas.Control.Error elemento = new Fichas.Control.Error();
                                elemento.mensaje = "Contrato no vigente";
                                listListaErrores.Add(elemento);
                                return false;
                            }
                        }
                        else
                        {
                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                            // The message names both fields because in this variant the credential
                            // being compared is the matrícula itself.
                            elemento.mensaje = "Matrícula o contraseña no Válida";
                            listListaErrores.Add(elemento);
                            return false;
                        }
                    }
                    else
                    {
                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                        elemento.codigo = 1;
                        elemento.mensaje = "No existe Afiliado";
                        listListaErrores.Add(elemento);
                        return false;
                    }
                    // True is returned only after all checks above have passed.
                    return e;
                }
                else
                {
                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                    elemento.codigo = 1;
                    elemento.mensaje = "No existe Afiliado";
                    listListaErrores.Add(elemento);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.codigo = 1;
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
                return false;
            }
        }
        
        

        /// <summary>
        /// Variant that looks the affiliate up by matrícula (the codigo string) and checks the
        /// second credential against the identification number. Contract validity uses today's
        /// date, and the family limit is applied to every affiliate.
        /// </summary>
        public bool es_valido_datos_paciente_por_matricula_y_numeroidentificacion(String codigo, string clave, DateTime fecha)
        {

            int codigo_paciente;
            bool e = true;
            Afiliado objDatoAfiliado = new Afiliado();
            CAfiliado objAfiliado = new CAfiliado();

            try
            {
                // The internal code comes from this lookup, so codigo_paciente is assigned only in
                // the non-null branch where it is used.
                objDatoAfiliado = objAfiliado.buscar_por_matricula(codigo);
                if (objDatoAfiliado != null)
                {
                    codigo_paciente = objDatoAfiliado.afafiCodigo;
                    Ficha objFicha = new Ficha();
                    CFicha objControlFicha = new CFicha();
                    Parametros objParametroFicha = new Parametros();
                    CParametros objControlParametroFicha = new CParametros();
                    int cfichas_consulta_dia = objControlFicha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);
                    // The titular code is read straight from the looked-up record instead of
                    // through a second buscar call.
                    int cfichas_consulta_grupo_familiar = objControlFicha.cantidad_fichas_beneficiario(objDatoAfiliado.afafiTitular, fecha);
                    int i_fichas_asegurado = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                    int i_fichas_grupo_familiar = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);


                    if (objAfiliado.existe_afiliado(codigo_paciente))
                    {
                        if (objAfiliado.numeroidentificacion_es_valido(clave, codigo_paciente))
                        {
                            if (objAfiliado.credencial_es_vigente(codigo_paciente, System.DateTime.Today))
                            {
                                if (cfichas_consulta_dia < i_fichas_asegurado)
                                {
                                    if (cfichas_consulta_grupo_familiar >= i_fichas_grupo_familiar)
                                    {
                                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                                        elemento.mensaje = "El Grupo Familiar del Titular ya tiene " + i_fichas_grupo_familiar + " fichas para el día";
                                        listListaErrores.Add(elemento);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                                    elemento.mensaje = "El Asegurado ya tiene " + i_fichas_asegurado + "  ficha para el día";
                                    listListaErrores.Add(elemento);
                                    return false;
                                }
                            }
                            else
                            {
                                Fichas.Control.Error elemento = new Fichas.Control.Error();
                                elemento.mensaje = "Contrato no vigente";
                                listListaErrores.Add(elemento);
                                return false;
                            }
                        }
                        else
                        {
                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                            elemento.mensaje = "Contraseña no Válida";
                            listListaErrores.Add(elemento);
                            return false;
                        }
                    }
                    else
                    {
                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                        elemento.codigo = 1;
                        elemento.mensaje = "No existe Afiliado";
                        listListaErrores.Add(elemento);
                        return false;
                    }
                    return e;
                }
                else
                {
                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                    elemento.codigo = 1;
                    elemento.mensaje = "No existe Afiliado";
                    listListaErrores.Add(elemento);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.codigo = 1;
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
                return false;
            }
        }

        /// <summary>
        /// Same chain as the matrícula variant, except that the affiliate is found by reference
        /// code; the credential is still checked against the identification number, and contract
        /// validity is tested for today.
        /// </summary>
        public bool es_valido_datos_paciente_por_codigoreferencia_y_numeroidentificacion(String codigo, string clave, DateTime fecha)
        {

            int codigo_paciente;
            bool e = true;
            Afiliado objDatoAfiliado = new Afiliado();
            CAfiliado objAfiliado = new CAfiliado();

            try
            {
                // A reference code with no match returns null and is reported as "No existe
                // Afiliado" with codigo 1.
                objDatoAfiliado = objAfiliado.buscar_por_codigoreferencia(codigo);
                if (objDatoAfiliado != null)
                {
                    codigo_paciente = objDatoAfiliado.afafiCodigo;
                    Ficha objFicha = new Ficha();
                    CFicha objControlFicha = new CFicha();
                    Parametros objParametroFicha = new Parametros();
                    CParametros objControlParametroFicha = new CParametros();
                    int cfichas_consulta_dia = objControlFicha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);
                    int cfichas_consulta_grupo_familiar = objControlFicha.cantidad_fichas_beneficiario(objDatoAfiliado.afafiTitular, fecha);
                    int i_fichas_asegurado = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                    int i_fichas_grupo_familiar = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);


                    if (objAfiliado.existe_afiliado(codigo_paciente))
                    {
                        if (objAfiliado.numeroidentificacion_es_valido(clave, codigo_paciente))
                        {
                            if (objAfiliado.credencial_es_vigente(codigo_paciente, System.DateTime.Today))
                            {
                                if (cfichas_consulta_dia < i_fichas_asegurado)
                                {
                                    if (cfichas_consulta_grupo_familiar >= i_fichas_grupo_familiar)
                                    {
                                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                                        elemento.mensaje = "El Grupo Familiar del Titular ya tiene " + i_fichas_grupo_familiar + " fichas para el día";
                                        listListaErrores.Add(elemento);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                                    elemento.mensaje = "El Asegurado ya tiene " + i_fichas_asegurado + "  ficha para el día";
                                    listListaErrores.Add(elemento);
                                    return false;
                                }
                            }
                            else
                            {
                                Fichas.Control.Error elemento = new Fichas.Control.Error();
                                elemento.mensaje = "Contrato no vigente";
                                listListaErrores.Add(elemento);
                                return false;
                            }
                        }
                        else
                        {
                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                            elemento.mensaje = "Contraseña no Válida";
                            listListaErrores.Add(elemento);
                            return false;
                        }
                    }
                    else
                    {
                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                        elemento.codigo = 1;
                        elemento.mensaje = "No existe Afiliado";
                        listListaErrores.Add(elemento);
                        return false;
                    }
                    return e;
                }
                else
                {
                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                    elemento.codigo = 1;
                    elemento.mensaje = "No existe Afiliado";
                    listListaErrores.Add(elemento);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.codigo = 1;
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
                return false;
            }
        }

        /// <summary>
        /// Same chain again, but the codigo string is the numeric internal code; it is converted to
        /// int before the lookup and compared with the identification number afterwards.
        /// </summary>
        public bool es_valido_datos_paciente_por_codigo_y_numeroidentificacion(String codigo, string clave, DateTime fecha)
        {

            int codigo_paciente;
            bool e = true;
            Afiliado objDatoAfiliado = new Afiliado();
            CAfiliado objAfiliado = new CAfiliado();

            try
            {
                // Non-numeric or out-of-range text makes Convert.ToInt32 throw, so the catch
                // reports the conversion message rather than "No existe Afiliado".
                objDatoAfiliado = objAfiliado.buscar(Convert.ToInt32(codigo));
                if (objDatoAfiliado != null)
                {
                    codigo_paciente = objDatoAfiliado.afafiCodigo;
                    Ficha objFicha = new Ficha();
                    CFicha objControlFicha = new CFicha();
                    Parametros objParametroFicha = new Parametros();
                    CParametros objControlParametroFicha = new CParametros();
                    int cfichas_consulta_dia = objControlFicha.cantidad_fichas_asegurado_hoy(codigo_paciente, fecha);
                    int cfichas_consulta_grupo_familiar = objControlFicha.cantidad_fichas_beneficiario(objDatoAfiliado.afafiTitular, fecha);
                    int i_fichas_asegurado = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORASEGURADO).fipaValor);
                    int i_fichas_grupo_familiar = Convert.ToInt32(objControlParametroFicha.obtener_parametro(VariablesEstaticas.FICHASPORGRUPOFAMILIAR).fipaValor);


                    if (objAfiliado.existe_afiliado(codigo_paciente))
                    {
                        if (objAfiliado.numeroidentificacion_es_valido(clave, codigo_paciente))
                        {
                            if (objAfiliado.credencial_es_vigente(codigo_paciente, System.DateTime.Today))
                            {
                                if (cfichas_consulta_dia < i_fichas_asegurado)
                                {
                                    if (cfichas_consulta_grupo_familiar >= i_fichas_grupo_familiar)
                                    {
                                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                                        elemento.mensaje = "El Grupo Familiar del Titular ya tiene " + i_fichas_grupo_familiar + " fichas para el día";
                                        listListaErrores.Add(elemento);
                                        return false;
                                    }
                                }
                                else
                                {
                                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                                    // The limit is inserted into the text, so with a limit of 2
                                    // the message reads "ya tiene 2  ficha para el día".
                                    elemento.mensaje = "El Asegurado ya tiene " + i_fichas_asegurado +"  ficha para el día";
                                    listListaErrores.Add(elemento);
                                    return false;
                                }
                            }
                            else
                            {
                                Fichas.Control.Error elemento = new Fichas.Control.Error();
                                elemento.mensaje = "Contrato no vigente";
                                listListaErrores.Add(elemento);
                                return false;
                            }
                        }
                        else
                        {
                            Fichas.Control.Error elemento = new Fichas.Control.Error();
                            elemento.mensaje = "Contraseña no Válida";
                            listListaErrores.Add(elemento);
                            return false;
                        }
                    }
                    else
                    {
                        Fichas.Control.Error elemento = new Fichas.Control.Error();
                        elemento.codigo = 1;
                        elemento.mensaje = "No existe Afiliado";
                        listListaErrores.Add(elemento);
                        return false;
                    }
                    return e;
                }
                else
                {
                    Fichas.Control.Error elemento = new Fichas.Control.Error();
                    elemento.codigo = 1;
                    elemento.mensaje = "No existe Afiliado";
                    listListaErrores.Add(elemento);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // As in the other validators, every failure path returns false and adds exactly
                // one entry, so a caller can rely on one message per rejected call.
                Fichas.Control.Error elemento = new Fichas.Control.Error();
                elemento.codigo = 1;
                elemento.mensaje = ex.Message;
                listListaErrores.Add(elemento);
                return false;
            }
        }
    }
}
