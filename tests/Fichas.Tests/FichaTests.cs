using System.Text.RegularExpressions;

namespace Fichas.Tests
{
    public class FichaTests
    {
        static readonly int Hoy = (int)DateTime.Today.DayOfWeek;

        static Navegador Horarios(string matricula, string clave, string especialidad)
        {
            Navegador n = new Navegador();
            n.IniciarSesion(matricula, clave);
            n.Post(new() { ["txtFecha"] = Navegador.Hoy, ["btnSiguiente"] = "Siguiente", ["rbtEspecialidades"] = especialidad });
            return n;
        }

        static string DatosFicha(int afiliado, int medico, int especialidad, int consultorio) =>
            $"/Presentacion/frmDatosFicha.aspx?afiliado={afiliado}&medico={medico}&especialidad={especialidad}&dia={Hoy}&consultorio={consultorio}&turno=1&fecha_sol={Navegador.Hoy}";

        static string Celda(string html, string clase) => Regex.Match(html, $"class=\"{clase}\">([^<]*)<").Groups[1].Value;

        static long Contar(string sql) => Base.Ejecutar("SELECT COUNT(*) " + sql);

        /// <summary>De frmHorarios a frmEmitirFicha, como el navegador: WebMethod, datos de la ficha y Emitir.</summary>
        static Navegador Emitir(string matricula, string clave, int afiliado, int medico, int especialidad, int consultorio)
        {
            Navegador n = Horarios(matricula, clave, especialidad.ToString());
            Assert.Equal("{\"d\":\"\"}", n.PostJson("/Presentacion/frmHorarios.aspx/validar_horario", $"{{\"titular\":\"{afiliado}\",\"medico\":{medico}}}"));
            n.Get(DatosFicha(afiliado, medico, especialidad, consultorio));
            n.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            return n;
        }

        [Fact]
        public void Horarios_lista_solo_los_abiertos_con_sus_cupos_web_libres()
        {
            Base.Ejecutar($"INSERT INTO fiBloqueo (fibloMedico, fibloFecha, fibloHoraInicio, fibloHorafin, fibloCantidadFichas, fibloObservacion) VALUES (107, '{DateTime.Today:yyyy-MM-dd} 00:00:00', '08:00:00', '09:00:00', 2, 'Reunion')");
            string html = Horarios("M-1001", "1111", "7").Html;
            Assert.Contains("<h1>Horarios de Odontologia</h1>", html);
            var filas = Regex.Matches(html, @"<td class=""cupos"">(\d+)</td>\s*<td><button type=""button"" onclick=""elegirHorario\((\d+), (\d+), ").ToList();
            Assert.Equal(7, filas.Count);
            foreach (Match f in filas)
                Assert.Equal(f.Groups[3].Value == Hoy.ToString() ? "4" : "5", f.Groups[1].Value);
            Assert.DoesNotContain("elegirHorario(104", Horarios("M-1001", "1111", "1").Html);
        }

        [Fact]
        public void Emitir_escribe_un_servicio_y_una_ficha_y_la_siguiente_lleva_otro_numero_y_hora()
        {
            Navegador n = Emitir("M-1010", "1010", 1010, 101, 1, 1);
            Assert.Equal("/Presentacion/frmEmitirFicha.aspx", n.Url.AbsolutePath);
            Assert.Equal("1", Celda(n.Html, "nro-ficha"));
            Assert.Contains("Ana Rivero Salvatierra", n.Html);
            Assert.Contains("window.print()", n.Html);
            Assert.Equal(1, Contar("FROM fiServicio WHERE fiserCodPaciente = 1010 AND fiserMedico = 101 AND usr = 'web'"));
            Assert.Equal(1, Contar("FROM fiFicha f, fiServicio s WHERE f.fifiServicio = s.fiserCodigo AND s.fiserCodPaciente = 1010 AND f.fifiNroFicha = 1 AND f.fifiHoraPre = '08:00:00' AND f.fifiHoraAt = '08:00:00' AND f.usr = 'web'"));

            Navegador otro = Horarios("M-1011", "1011", "1");
            otro.Get(DatosFicha(1011, 101, 1, 1));
            Assert.Equal("2", Celda(otro.Html, "nro-ficha"));
            Assert.Equal("08:24", Celda(otro.Html, "hora-presentacion"));
            otro.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            Assert.Equal("2", Celda(otro.Html, "nro-ficha"));
            Assert.Equal(1, Contar("FROM fiFicha f, fiServicio s WHERE f.fifiServicio = s.fiserCodigo AND s.fiserCodPaciente = 1011 AND f.fifiNroFicha = 2 AND f.fifiHoraPre = '08:24:00'"));

            Assert.Equal("{\"d\":\"El asegurado ya tiene 1 ficha con el mismo médico, porfavor seleccione otro.\"}",
                n.PostJson("/Presentacion/frmHorarios.aspx/validar_horario", "{\"titular\":\"1010\",\"medico\":101}"));
        }

        [Fact]
        public void Cancelar_vuelve_al_inicio_de_sesion()
        {
            Navegador n = Horarios("M-1001", "1111", "1");
            n.Get(DatosFicha(1001, 101, 1, 1));
            n.Post(new() { ["btnCancelar"] = "Cancelar" });
            Assert.Equal("/Presentacion/frmIniciarSession.aspx", n.Url.AbsolutePath);
        }

        [Fact]
        public void Un_horario_sin_cupos_web_no_emite_ni_escribe_nada()
        {
            Emitir("M-1012", "1012", 1012, 108, 8, 1);
            Assert.Equal(1, Contar("FROM fiServicio WHERE fiserMedico = 108"));
            Navegador n = Horarios("M-1013", "1013", "8");
            Assert.DoesNotContain("elegirHorario(108, " + Hoy + ",", n.Html);
            n.Get($"/Presentacion/frmEmitirFicha.aspx?_afiliado=1013&_especialidad=8&_medico=108&_consultorio=1&_dia={Hoy}&_turno=1&fecha_sol={Navegador.Hoy}");
            Assert.Contains("No se emitió la ficha", n.Html);
            Assert.Equal(1, Contar("FROM fiServicio WHERE fiserMedico = 108"));
            Assert.Equal(1, Contar("FROM fiFicha f, fiServicio s WHERE f.fifiServicio = s.fiserCodigo AND s.fiserMedico = 108"));
        }

        [Fact]
        public void La_hora_de_presentacion_reparte_los_minutos_que_deja_un_bloqueo_de_media_hora()
        {
            // Medico 103: 08:00-12:00, 10 cupos; el bloqueo de 08:00 a 08:30 quita 1: 210 minutos / 9 = 23.
            Base.Ejecutar($"INSERT INTO fiBloqueo (fibloMedico, fibloFecha, fibloHoraInicio, fibloHorafin, fibloCantidadFichas, fibloObservacion) VALUES (103, '{DateTime.Today:yyyy-MM-dd} 00:00:00', '08:00:00', '08:30:00', 1, 'Reunion')");
            Base.Ficha(1099, 1099, 103, 0, "A");
            Assert.Equal("08:23", Celda(new Navegador().Get(DatosFicha(1001, 103, 3, 2)), "hora-presentacion"));
        }

        [Fact]
        public void Un_estudiante_en_modo_DIA_pide_solo_el_horario_de_hoy_y_hasta_la_hora_de_inicio()
        {
            string html = Horarios("M-1020", "1020", "1").Html;
            // Asegurados en NORMAL, estudiantes en DIA: el horario de otro dia no se ofrece al estudiante, ni el
            // del medico 104, que empezo a las 00:00 (aunque termina a las 23:59:59).
            Assert.Equal(new[] { "101, " + Hoy }, Regex.Matches(html, @"elegirHorario\((\d+, \d+),").Select(m => m.Groups[1].Value).ToArray());
        }
    }
}
