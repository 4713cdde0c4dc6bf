/*
 * Checks the affiliate sign-in page: valid credentials lead to frmEspecialidad with the affiliate
 * and date in the query, while each rejection keeps the user on the same page with a message in
 * the errores div. Daily-limit cases seed today's fichas with Base.Ficha before signing in.
 */
namespace Fichas.Tests
{
    public class SesionTests
    {
        /// <summary>
        /// Non-greedy, so it takes the first errores div only; it returns an empty string when the
        /// page has none.
        /// </summary>
        static string Errores(string html) => System.Text.RegularExpressions.Regex.Match(html, "<div class=\"errores\">(.*?)</div>").Groups[1].Value;

        [Fact]
        public void Con_matricula_y_clave_validas_llega_a_las_especialidades()
        {
            Navegador n = new Navegador();
            string html = n.Get("/Presentacion/frmIniciarSession.aspx");
            Assert.Contains("Seguro de Salud - Fichas en línea", html);
            Assert.Contains("src=\"/Images/logo.png\"", html);
            Assert.Contains("href=\"/Manuales/Fichas.html\"", html);
            n.IniciarSesion("M-1001", "1111");
            Assert.Equal("/Presentacion/frmEspecialidad.aspx", n.Url.AbsolutePath);
            // Query is compared raw, so the slashes of the date must appear unescaped in the
            // redirect.
            Assert.Equal("?afiliado=1001&fechaconsulta=" + Navegador.Hoy, n.Url.Query);
            Assert.Contains("Juan Perez Rojas", n.Html);
        }

        [Theory]
        [InlineData("NOEXISTE", "1111", "No existe Afiliado")]
        [InlineData("M-1001", "0000", "Contraseña no Válida")]
        [InlineData("M-1003", "3333", "Contrato no vigente")]
        public void Rechaza_afiliado_desconocido_clave_erronea_y_contrato_vencido(string matricula, string clave, string mensaje)
        {
            Navegador n = new Navegador();
            // Every message is followed by <br>, which the expected value adds.
            Assert.Equal(mensaje + "<br>", Errores(n.IniciarSesion(matricula, clave)));
            Assert.Equal("/Presentacion/frmIniciarSession.aspx", n.Url.AbsolutePath);
        }

        [Fact]
        public void Rechaza_al_asegurado_y_al_grupo_familiar_que_ya_tienen_sus_fichas_del_dia()
        {
            Base.Ficha(1004, 1004, 102, 0, "A");
            Navegador n = new Navegador();
            Assert.Equal("El Asegurado ya tiene 1  ficha para el día<br>", Errores(n.IniciarSesion("M-1004", "4444")));
            // Three fichas for 1005 today; the refusal for M-1006 reports the titular's family
            // group with that count, after the same browser was refused for its first sign-in.
            for (int i = 0; i < 3; i++) Base.Ficha(1005, 1005, 102, 0, "A");
            Assert.Equal("El Grupo Familiar del Titular ya tiene 3 fichas para el día<br>", Errores(n.IniciarSesion("M-1006", "6666")));
        }
    }
}
