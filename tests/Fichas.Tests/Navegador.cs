/*
 * Emulates a browser closely enough to drive Web Forms pages: each Navegador has its own
 * HttpClient and cookie jar, follows redirects, and keeps the final URL, status and body of the
 * last response. Post rebuilds the current page's form from that body, so it only works after a
 * Get or another Post has loaded a page. Base opens the site's SQLite file so tests can seed rows
 * before a request and count rows afterwards. Test parallelization is turned off for the assembly,
 * so tests that seed and count rows in the shared database do not run at the same time.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fichas.Tests
{
    /// <summary>Un navegador minimo: cookies, redirecciones y postbacks de Web Forms.</summary>
    public class Navegador
    {
        /// <summary>
        /// The FICHAS_URL environment variable overrides the default local address.
        /// </summary>
        public static readonly string Sitio = Environment.GetEnvironmentVariable("FICHAS_URL") ?? "http://127.0.0.1:8080";
        readonly HttpClient cliente;
        readonly CookieContainer galletas = new CookieContainer();
        public string Html { get; private set; } = "";
        public Uri Url { get; private set; }
        public HttpStatusCode Estado { get; private set; }

        public Navegador()
        {
            // HttpClientHandler follows redirects by default, which is why Url ends up as the
            // final page and not the one requested.
            cliente = new HttpClient(new HttpClientHandler { CookieContainer = galletas }) { BaseAddress = new Uri(Sitio) };
        }

        /// <summary>
        /// Blocks on .Result, so every call finishes before the next one starts.
        /// </summary>
        public string Get(string url) => Leer(cliente.GetAsync(url).Result);

        /// <summary>Envia el formulario de la pagina actual con sus campos ocultos y los dados.</summary>
        public string Post(Dictionary<string, string> campos)
        {
            Dictionary<string, string> datos = new Dictionary<string, string>();
            // Only matches hidden inputs written with attributes in exactly the order type, name,
            // id, value; values are HTML-decoded because the page writes them entity-encoded.
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                datos[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // Given fields are applied after the hidden ones, so they replace a hidden field with
            // the same name.
            foreach (var c in campos) datos[c.Key] = c.Value;
            // The action is HTML-decoded (for example &amp;) and then resolved against Url, so a
            // relative action posts to the right page.
            string accion = WebUtility.HtmlDecode(Regex.Match(Html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Leer(cliente.PostAsync(new Uri(Url, accion), new FormUrlEncodedContent(datos)).Result);
        }

        /// <summary>El nombre completo del control de la pagina actual cuyo nombre termina en $id.</summary>
        public string Campo(string id) => Regex.Match(Html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

        /// <summary>
        /// The url is relative and resolves against BaseAddress; the body is sent as UTF-8 JSON.
        /// </summary>
        public string PostJson(string url, string json) =>
            Leer(cliente.PostAsync(url, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result);

        string Leer(HttpResponseMessage respuesta)
        {
            Estado = respuesta.StatusCode;
            // After redirects, RequestMessage holds the last request, so Url is the address
            // actually shown.
            Url = respuesta.RequestMessage.RequestUri;
            Html = respuesta.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>
        /// Returns only cookie names, and only those the jar would send to Sitio.
        /// </summary>
        public IEnumerable<string> Cookies() => galletas.GetCookies(new Uri(Sitio)).Select(c => c.Name);

        /// <summary>Inicia sesion como afiliado en frmIniciarSession (usuario: matricula, clave: numero de identificacion).</summary>
        public string IniciarSesion(string matricula, string clave)
        {
            Get("/Presentacion/frmIniciarSession.aspx");
            // The login date is always today in the same dd/MM/yyyy form the tests use elsewhere.
            return Post(new() { ["txtafafiCodigo"] = matricula, ["txtafafiMatricula"] = clave, ["dttFecha"] = Hoy, ["btnIngresar"] = "Ingresar" });
        }

        /// <summary>
        /// In a custom format string "/" is the current culture's date separator.
        /// </summary>
        public static string Hoy => DateTime.Today.ToString("dd/MM/yyyy");
    }

    /// <summary>La base del stand-in de SQL Server, para preparar y leer filas.</summary>
    public static class Base
    {
        /// <summary>
        /// Without FICHAS_DB the path is relative to the test's working directory.
        /// </summary>
        static readonly string Archivo = Environment.GetEnvironmentVariable("FICHAS_DB") ?? "../../../../../.run/fichas.db";

        /// <summary>
        /// Each call opens its own connection and can run several statements joined by ';'. It
        /// returns the first column of the first row as a long, or 0 when the statement returns no
        /// rows, as inserts do.
        /// </summary>
        public static long Ejecutar(string sql)
        {
            using SqliteConnection con = new SqliteConnection("Data Source=" + Archivo);
            con.Open();
            using SqliteCommand cmd = new SqliteCommand(sql, con);
            return Convert.ToInt64(cmd.ExecuteScalar() ?? 0L);
        }

        /// <summary>Agrega una ficha (servicio y ficha) del paciente con el medico, hace 'dias' dias.</summary>
        public static void Ficha(int paciente, int titular, int medico, int dias, string estado)
        {
            // The same yyyy-MM-dd 00:00:00 text is used for fiserFecha, fifiFecha and fhr.
            string fecha = DateTime.Today.AddDays(-dias).ToString("yyyy-MM-dd 00:00:00");
            // Both inserts go in one Ejecutar call, so last_insert_rowid() in the second one
            // refers to the fiServicio row written on the same connection; the ficha is always
            // number 90, consultorio 1, turno 1, written by 'caja'.
            Ejecutar($"INSERT INTO fiServicio (fiserCodTitular, fiserCodPaciente, fiserMedico, fiserFecha, fhr, usr) VALUES ({titular}, {paciente}, {medico}, '{fecha}', '{fecha}', 'caja');" +
                $"INSERT INTO fiFicha (fifiServicio, fifiFecha, fifiConsultorio, fifiDia, fifiTurno, fifiHoraPre, fifiHoraAt, fifiEstado, fifiIntExt, fifiNroFicha, usr, fhr) " +
                $"VALUES (last_insert_rowid(), '{fecha}', 1, {(int)DateTime.Today.AddDays(-dias).DayOfWeek}, 1, '08:00:00', '08:00:00', '{estado}', 'I', 90, 'caja', '{fecha}')");
        }
    }
}
