/*
 * Checks that About.aspx renders inside Site.Master with the two extenders writing their scripts
 * for the date box, and that the site root redirects to the sign-in page.
 */
namespace Fichas.Tests
{
    public class SitioTests
    {
        [Fact]
        public void About_se_muestra_en_SiteMaster_con_la_fecha_su_calendario_y_su_mascara()
        {
            Navegador n = new Navegador();
            string html = n.Get("/About.aspx");
            Assert.Contains("<h2>Acerca de</h2>", html);
            Assert.Contains("id=\"ctl00_form1\"", html);
            Assert.Contains("name=\"ctl00$txtFecha\"", html);
            // dd/mm/yy is what the CalendarExtender produces from dd/MM/yyyy by turning yyyy into
            // yy and MM into mm.
            Assert.Contains("$('#ctl00_txtFecha').datepicker({dateFormat:'dd/mm/yy'", html);
            Assert.Contains("$('#ctl00_cmdShowSalida').on('click'", html);
            Assert.Contains("Inputmask({mask:'99/99/9999'}).mask(document.getElementById('ctl00_txtFecha'))", html);
            // Both script includes must point into /Scripts/lib.
            Assert.Contains("/Scripts/lib/jquery-ui.min.js", html);
            Assert.Contains("/Scripts/lib/inputmask.min.js", html);
            Assert.Equal(System.Net.HttpStatusCode.OK, n.Estado);
        }

        [Fact]
        public void La_raiz_lleva_al_inicio_de_sesion()
        {
            Navegador n = new Navegador();
            // The redirect is followed, so Url is where the root ends up.
            n.Get("/");
            Assert.Equal("/Presentacion/frmIniciarSession.aspx", n.Url.AbsolutePath);
        }
    }
}
