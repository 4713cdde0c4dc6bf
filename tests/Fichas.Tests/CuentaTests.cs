/*
 * Drives the account pages (register, login, change password) through Navegador and checks two
 * things after each step: the page the site ends on and whether a Forms-authentication cookie was
 * set. Each login or registration uses its own Navegador, so cookies from one attempt never count
 * for another. ReturnUrl values are sent escaped, and one that points at another host is expected
 * to be dropped, leaving the user on frmIniciarSession. A last test only fetches two tooltip pages
 * and looks for their title attributes.
 */
namespace Fichas.Tests
{
    public class CuentaTests
    {
        /// <summary>
        /// The tick suffix keeps names unique between runs against the same database; the tests
        /// register it as is and with "r" and "x" appended, so three accounts per run.
        /// </summary>
        static readonly string Usuario = "usuario" + DateTime.Now.Ticks;

        // Otro sitio (otro host) para ReturnUrl: no se lo debe seguir.
        static readonly string OtroSitio = "http://localhost:" + new Uri(Navegador.Sitio).Port + "/About.aspx";

        // La cookie de Forms authentication (.MONOAUTH en Mono, .ASPXAUTH en .NET).
        static bool Autenticado(string cookie) => cookie.EndsWith("AUTH");

        /// <summary>
        /// Campo resolves each field to its full prefixed control name in the page just loaded; the
        /// button's name and value are posted so the server can tell which button was pressed.
        /// </summary>
        static void Registrar(Navegador n, string usuario, string clave, string volver = "/About.aspx")
        {
            // The GET has to come first, because Post takes its hidden fields and form action from
            // the Html this request returns.
            n.Get("/Account/Register.aspx?ReturnUrl=" + Uri.EscapeDataString(volver));
            n.Post(new()
            {
                [n.Campo("UserName")] = usuario, [n.Campo("Password")] = clave, [n.Campo("ConfirmPassword")] = clave,
                [n.Campo("Email")] = usuario + "@fichas.bo", [n.Campo("StepNextButtonButton")] = "Crear usuario"
            });
        }

        /// <summary>
        /// A null volver adds no query string at all, so the login page falls back to its own
        /// default destination.
        /// </summary>
        static Navegador Entrar(string usuario, string clave, string volver = null)
        {
            Navegador n = new Navegador();
            // Each call starts from a new Navegador, so a cookie found afterwards can only have
            // come from this login.
            n.Get("/Account/Login.aspx" + (volver == null ? "" : "?ReturnUrl=" + Uri.EscapeDataString(volver)));
            n.Post(new() { [n.Campo("UserName")] = usuario, [n.Campo("Password")] = clave, [n.Campo("LoginButton")] = "Iniciar sesión" });
            return n;
        }

        [Fact]
        public void Registrarse_inicia_sesion_y_vuelve_a_ReturnUrl()
        {
            Navegador n = new Navegador();
            Registrar(n, Usuario + "r", "clave123");
            // The redirect was followed, so Url is the page ReturnUrl named, and the cookie shows
            // that registering also signed the user in.
            Assert.Equal("/About.aspx", n.Url.AbsolutePath);
            Assert.Contains(n.Cookies(), Autenticado);
            n.Get("/Account/Login.aspx?ReturnUrl=%2FAbout.aspx");
            // The Register link keeps the ReturnUrl, written with the server's lower-case escape
            // %2f.
            Assert.Contains("href=\"Register.aspx?ReturnUrl=%2fAbout.aspx\"", n.Html);

            // Una direccion de otro sitio no se sigue: vuelve al inicio de este.
            Navegador otro = new Navegador();
            // OtroSitio keeps the port of Sitio but names localhost as the host, so the URL is
            // absolute and points somewhere other than Sitio.
            Registrar(otro, Usuario + "x", "clave123", OtroSitio);
            Assert.Equal(new Uri(Navegador.Sitio).Host, otro.Url.Host);
            Assert.Equal("/Presentacion/frmIniciarSession.aspx", otro.Url.AbsolutePath);
        }

        [Fact]
        public void Login_acepta_la_clave_y_rechaza_otra_y_ChangePassword_la_cambia()
        {
            // A throwaway browser is enough here; only the account it creates matters to the rest
            // of the test.
            Registrar(new Navegador(), Usuario, "clave123");
            Navegador mal = Entrar(Usuario, "otra123");
            Assert.Contains("Usuario o contraseña incorrectos.", mal.Html);
            Assert.DoesNotContain(mal.Cookies(), Autenticado);

            Navegador n = new Navegador();
            // An anonymous request for ChangePassword is expected to be redirected to the login
            // page first.
            n.Get("/Account/ChangePassword.aspx");
            Assert.Equal("/Account/Login.aspx", n.Url.AbsolutePath);
            // The login form posts back to its own URL, which still carries the redirect's query,
            // so a good login returns to ChangePassword.
            n.Post(new() { [n.Campo("UserName")] = Usuario, [n.Campo("Password")] = "clave123", [n.Campo("LoginButton")] = "Iniciar sesión" });
            Assert.Equal("/Account/ChangePassword.aspx", n.Url.AbsolutePath);
            n.Post(new()
            {
                [n.Campo("CurrentPassword")] = "clave123", [n.Campo("NewPassword")] = "nueva456", [n.Campo("ConfirmNewPassword")] = "nueva456",
                [n.Campo("ChangePasswordPushButton")] = "Cambiar contraseña"
            });
            Assert.Contains("Su contraseña se cambió.", n.Html);
            // Post needs the success view that is now in Html to find the ContinuePushButton
            // field.
            n.Post(new() { [n.Campo("ContinuePushButton")] = "Continuar" });
            Assert.Equal("/Account/ChangePasswordSuccess.aspx", n.Url.AbsolutePath);
            // After the change the new password signs in and the old one no longer does.
            Assert.Contains(Entrar(Usuario, "nueva456").Cookies(), Autenticado);
            Assert.DoesNotContain(Entrar(Usuario, "clave123").Cookies(), Autenticado);

            Navegador otro = Entrar(Usuario, "nueva456", OtroSitio);
            Assert.Equal(new Uri(Navegador.Sitio).Host, otro.Url.Host);
            Assert.Equal("/Presentacion/frmIniciarSession.aspx", otro.Url.AbsolutePath);
        }

        [Fact]
        public void Las_paginas_de_tooltip_muestran_sus_elementos_con_su_texto()
        {
            Navegador n = new Navegador();
            // Get returns the body, so the response is checked without a separate read of Html.
            Assert.Contains("title=\"Solicite su ficha por internet\"", n.Get("/Scripts/tooltip/tooltip_test.aspx"));
            Assert.Contains("title=\"Hora a la que debe presentarse en el consultorio\"", n.Get("/Scripts/simpletooltip/tooltip.aspx"));
        }
    }
}
