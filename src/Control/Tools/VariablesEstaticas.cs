/*
 * Holds shared constants and small helpers: the parameter names passed to
 * CParametros.obtener_parametro for ficha rules, the NORMAL and DIA values of the internet
 * schedule mode, a conversion from weekday to date, strict date-format checking, and joining error
 * messages into HTML for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fichas.Control.Tools
{
    public static class VariablesEstaticas
    {
        public static string FICHASPORASEGURADO = "FichasPorAsegurado";
        public static string FICHASPORGRUPOFAMILIAR = "FichasPorGrupoFamiliar";
        public static string FICHASPARAUNMEDICO = "FichasParaUnMedico";

        public static string USUARIOWEB = "web";
        public static decimal PORCENTAJE_CUPOS_WEB = 25m;

        public static string TIPOHORARIOINTERNET = "TipoHorarioInternet";
        public static string HORARIOINICIOINTERNETDIA = "HorarioInicioInternetDia";
        public static string MINANTESINTERNETDIA = "MinAtencionAntesInternetDia";

        public static string TIPOHORARIOINTERNETESTUDIANTES = "TipoHorarioInternetEstudiantes";
        public static string HORARIOINICIOINTERNETESTUDIANTESDIA = "HorarioInicioInternetEstudiantesDia";
        public static string MINANTESINTERNETESTUDIANTESDIA = "MinAtencionAntesInternetEstudiantesDia";

        public static string PORCENTAJEFICHASINTERNET = "PorcentajeFichasInternet";

        public static string NORMAL = "NORMAL";
        public static string DIA = "DIA";

        /// <summary>
        /// Returns the current date and time moved forward to the next occurrence of weekday dia,
        /// numbered like DayOfWeek (0 Sunday to 6 Saturday); today itself counts. Example: on a
        /// Friday (5) with dia 1, offset is 1-5 = -4, so it becomes 7-5+1 = 3 and the result is the
        /// Monday three days ahead.
        /// </summary>
        public static DateTime OBTENER_FECHA_POR_DIA(int dia)
        {
            
            DateTime fecha = DateTime.Now;

            int value = (int)DateTime.Now.DayOfWeek;
            int offset = dia - value;
            if (offset < 0)
                offset = 7-value + dia;

            fecha = fecha.AddDays(offset);
            return fecha;
            
        }
        /// <summary>
        /// Uses the same offset rule as OBTENER_FECHA_POR_DIA, so a dia equal to today's weekday
        /// also yields today, keeping the time of day.
        /// </summary>
        public static DateTime OBTENER_FECHA_POR_DIA_FORWARD(int dia)
        {

            DateTime fecha = DateTime.Now;

            int value = (int)DateTime.Now.DayOfWeek;
            int offset = dia - value;
            if (offset < 0)
                offset = 7 - value + dia ;

            fecha = fecha.AddDays(offset);
            return fecha;

        }

        public static bool VALIDAR_FORMATO_FECHA(string strfecha, string formato)
        {
            bool pasa = false;
            DateTime fecha;

            // Passing null as the provider makes the current culture interpret the format; the
            // whole string must match the pattern exactly.
            if (DateTime.TryParseExact(strfecha, formato, null, System.Globalization.DateTimeStyles.None, out fecha))
                pasa = true;
            else
                pasa = false;

            return pasa;
        }
        
        /// <summary>
        /// Appends each mensaje followed by &lt;br&gt;, so even the last message ends with a break;
        /// an empty list gives an empty string.
        /// </summary>
        public static string ConvertirAcadena(List<Error> lsterrors)
        {
            string resultado_final = "";
            if (lsterrors.Count > 0)
            {

                for (int n = 0; n < lsterrors.Count(); n++)
                {
                    resultado_final = resultado_final + lsterrors[n].mensaje + "<br>";
                }
            }
            return resultado_final;

        }

    }
}
