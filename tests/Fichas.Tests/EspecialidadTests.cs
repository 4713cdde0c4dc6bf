/*
 * Checks the specialty step (frmEspecialidad) that follows an affiliate's sign-in: which
 * specialties it lists, where a valid choice leads, and why it refuses others. A refusal keeps the
 * user on the same page and shows a jAlert call, whose text Alerta pulls out of the Html. Some
 * tests first seed earlier fichas with Base.Ficha or change a birth date with SQL, so what they
 * expect depends on the rows those calls leave behind.
 */
using System.Text.RegularExpressions;

namespace Fichas.Tests
{
    public class EspecialidadTests
    {
        /// <summary>
        /// Takes the first jAlert('...&lt;br&gt;', 'Mensaje') call and returns its text before
        /// &lt;br&gt;. With no alert it returns an empty string, so the equality check fails
        /// instead of the regex throwing.
        /// </summary>
        static string Alerta(string html) => Regex.Match(html, @"jAlert\('(.*?)<br>', 'Mensaje'\)").Groups[1].Value;

        /// <summary>
        /// When especialidad is null the radio field is left out of the post entirely, which is how
        /// the no-selection case is produced.
        /// </summary>
        static Navegador Elegir(string matricula, string clave, string especialidad)
        {
            Navegador n = new Navegador();
            n.IniciarSesion(matricula, clave);
            Dictionary<string, string> campos = new() { ["txtFecha"] = Navegador.Hoy, ["btnSiguiente"] = "Siguiente" };
            if (especialidad != null) campos["rbtEspecialidades"] = especialidad;
            n.Post(campos);
            return n;
        }

        [Fact]
        public void Lista_solo_las_especialidades_activas_de_la_web_y_lleva_a_los_horarios()
        {
            Navegador n = new Navegador();
            string html = n.IniciarSesion("M-1001", "1111");
            // Reads the radio labels in page order, so the expected array checks both which
            // specialties appear and their order.
            string[] nombres = Regex.Matches(html, "<label for=\"rbtEspecialidades_\\d+\">([^<]*)</label>").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "Dermatologia", "Ginecologia", "Medicina General", "Neurologia", "Odontologia", "Pediatria" }, nombres);
            n.Post(new() { ["txtFecha"] = Navegador.Hoy, ["btnSiguiente"] = "Siguiente", ["rbtEspecialidades"] = "1" });
            Assert.Equal("/Presentacion/frmHorarios.aspx", n.Url.AbsolutePath);
            // The date in the query is escaped, so it is unescaped before comparing; StartsWith
            // leaves room for any parameters after fecha.
            Assert.StartsWith("?especialidad=1&afiliado=1001&fecha=" + Navegador.Hoy, Uri.UnescapeDataString(n.Url.Query));
        }

        /// <summary>
        /// A null row posts no specialty; each other row is a specialty value paired with the exact
        /// alert the page must show.
        /// </summary>
        [Theory]
        [InlineData(null, "Debe Seleccionar una Especialidad")]
        [InlineData("6", "No existen Horarios Disponibles para Dermatologia")]
        [InlineData("2", "Paciente mayor de edad, visite medico general")]
        [InlineData("3", "Paciente sexo Masculino no puede seleccionar esta especialidad")]
        public void Rechaza_con_jAlert_segun_la_especialidad_elegida(string especialidad, string mensaje)
        {
            Navegador n = Elegir("M-1001", "1111", especialidad);
            Assert.Equal("/Presentacion/frmEspecialidad.aspx", n.Url.AbsolutePath);
            Assert.Equal(mensaje, Alerta(n.Html));
            // The page must include jquery.alerts.js, or the jAlert call it writes would have
            // nothing to run.
            Assert.Contains("jquery.alerts.js", n.Html);
        }

        [Fact]
        public void Penaliza_la_inasistencia_y_limita_otra_especialidad_dentro_de_los_dias_limite()
        {
            // Seeds a ficha dated two days back with state "A"; the expected message ties that
            // earlier ficha to the penalty for not attending.
            Base.Ficha(1008, 1008, 102, 2, "A");
            Assert.Equal("No puede obtener ficha hasta no transcurridos los dias de penalizacion por inasistencia a la ultima Ficha",
                Alerta(Elegir("M-1008", "8888", "1").Html));
            // Seeds a ficha with doctor 104, one day back, state "N", so specialty 3 is refused
            // within its day limit.
            Base.Ficha(1009, 1009, 104, 1, "N");
            Assert.Equal("No puede obtener ficha de esta especialidad, hasta no transcurridos los dias limite de la ultima Ficha",
                Alerta(Elegir("M-1009", "9999", "3").Html));
            // Odontologia (7) esta en ExcepcionLimiteEspecialidades: se puede dentro de los dias limite.
            Assert.Equal("/Presentacion/frmHorarios.aspx", Elegir("M-1009", "9999", "7").Url.AbsolutePath);
        }

        [Fact]
        public void Pediatria_cuenta_la_edad_hasta_el_cumpleanos_y_no_solo_por_el_anio()
        {
            // 14 años hoy (LimiteMayorDeEdad), cumple 15 manana.
            Base.Ejecutar($"UPDATE afAfiliado SET afafiFechaNacimiento = '{DateTime.Today.AddYears(-15).AddDays(1):yyyy-MM-dd} 00:00:00' WHERE afafiCodigo = 1021");
            // The birth date is set one day short of fifteen years ago: subtracting years alone
            // gives 15, counting to the birthday gives 14, and only the second lets specialty 2
            // through to frmHorarios.
            Assert.Equal("/Presentacion/frmHorarios.aspx", Elegir("M-1021", "1021", "2").Url.AbsolutePath);
        }
    }
}
