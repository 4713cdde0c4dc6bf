/*
 * Walks the ficha flow from frmHorarios to frmEmitirFicha and checks both what the pages show and
 * the rows written to fiServicio and fiFicha. The helpers send what a browser would: Horarios
 * signs in and picks a specialty, DatosFicha builds the details URL for today's weekday, and
 * Emitir also calls the validar_horario WebMethod before emitting. Several tests first insert
 * fiBloqueo or fiFicha rows through Base, then read counts back with Contar. The last two tests
 * interleave browsers or run many requests at once to check that each response shows its own
 * user's data.
 */
using System.Text.RegularExpressions;

namespace Fichas.Tests
{
    public class FichaTests
    {
        /// <summary>
        /// DayOfWeek casts to 0 for Sunday through 6 for Saturday; this number is sent as dia and
        /// is matched as the second argument of elegirHorario.
        /// </summary>
        static readonly int Hoy = (int)DateTime.Today.DayOfWeek;

        static Navegador Horarios(string matricula, string clave, string especialidad)
        {
            Navegador n = new Navegador();
            n.IniciarSesion(matricula, clave);
            n.Post(new() { ["txtFecha"] = Navegador.Hoy, ["btnSiguiente"] = "Siguiente", ["rbtEspecialidades"] = especialidad });
            return n;
        }

        /// <summary>
        /// Turno is always 1 and fecha_sol is always today, so every caller asks for today's first
        /// shift.
        /// </summary>
        static string DatosFicha(int afiliado, int medico, int especialidad, int consultorio) =>
            $"/Presentacion/frmDatosFicha.aspx?afiliado={afiliado}&medico={medico}&especialidad={especialidad}&dia={Hoy}&consultorio={consultorio}&turno=1&fecha_sol={Navegador.Hoy}";

        /// <summary>
        /// Returns the text of the first element with that class up to the next "&lt;", or an empty
        /// string when the class is not on the page.
        /// </summary>
        static string Celda(string html, string clase) => Regex.Match(html, $"class=\"{clase}\">([^<]*)<").Groups[1].Value;

        /// <summary>
        /// The caller passes the FROM part onward; ExecuteScalar's single value is the count.
        /// </summary>
        static long Contar(string sql) => Base.Ejecutar("SELECT COUNT(*) " + sql);

        /// <summary>De frmHorarios a frmEmitirFicha, como el navegador: WebMethod, datos de la ficha y Emitir.</summary>
        static Navegador Emitir(string matricula, string clave, int afiliado, int medico, int especialidad, int consultorio)
        {
            Navegador n = Horarios(matricula, clave, especialidad.ToString());
            // ASP.NET wraps a WebMethod result in "d"; an empty string means the choice is
            // allowed, so a refusal fails here rather than later at emission.
            Assert.Equal("{\"d\":\"\"}", n.PostJson("/Presentacion/frmHorarios.aspx/validar_horario", $"{{\"titular\":\"{afiliado}\",\"medico\":{medico}}}"));
            n.Get(DatosFicha(afiliado, medico, especialidad, consultorio));
            // Post carries over the hidden fields of the details page just loaded, which is why
            // the Get has to come right before it.
            n.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            return n;
        }

        [Fact]
        public void Horarios_lista_solo_los_abiertos_con_sus_cupos_web_libres()
        {
            // Blocks doctor 107 today from 08:00 to 09:00; the loop below expects today's row to
            // offer one web place fewer than the other days.
            Base.Ejecutar($"INSERT INTO fiBloqueo (fibloMedico, fibloFecha, fibloHoraInicio, fibloHorafin, fibloCantidadFichas, fibloObservacion) VALUES (107, '{DateTime.Today:yyyy-MM-dd} 00:00:00', '08:00:00', '09:00:00', 2, 'Reunion')");
            string html = Horarios("M-1001", "1111", "7").Html;
            Assert.Contains("<h1>Horarios de Odontologia</h1>", html);
            // Group 1 is the places cell, group 2 the doctor and group 3 the weekday passed to
            // elegirHorario.
            var filas = Regex.Matches(html, @"<td class=""cupos"">(\d+)</td>\s*<td><button type=""button"" onclick=""elegirHorario\((\d+), (\d+), ").ToList();
            Assert.Equal(7, filas.Count);
            foreach (Match f in filas)
                Assert.Equal(f.Groups[3].Value == Hoy.ToString() ? "4" : "5", f.Groups[1].Value);
            // Doctor 104 must not be offered at all for specialty 1.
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
            // A single emission must write exactly one fiServicio row and one fiFicha row, both
            // marked usr 'web', with number 1 at 08:00.
            Assert.Equal(1, Contar("FROM fiServicio WHERE fiserCodPaciente = 1010 AND fiserMedico = 101 AND usr = 'web'"));
            Assert.Equal(1, Contar("FROM fiFicha f, fiServicio s WHERE f.fifiServicio = s.fiserCodigo AND s.fiserCodPaciente = 1010 AND f.fifiNroFicha = 1 AND f.fifiHoraPre = '08:00:00' AND f.fifiHoraAt = '08:00:00' AND f.usr = 'web'"));

            // The second patient sees the details page before emitting, so number 2 and 08:24 are
            // computed from the one ficha already written.
            Navegador otro = Horarios("M-1011", "1011", "1");
            otro.Get(DatosFicha(1011, 101, 1, 1));
            Assert.Equal("2", Celda(otro.Html, "nro-ficha"));
            Assert.Equal("08:24", Celda(otro.Html, "hora-presentacion"));
            otro.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            // After emitting, the page keeps the number the preview showed, and the row in fiFicha
            // matches it.
            Assert.Equal("2", Celda(otro.Html, "nro-ficha"));
            Assert.Equal(1, Contar("FROM fiFicha f, fiServicio s WHERE f.fifiServicio = s.fiserCodigo AND s.fiserCodPaciente = 1011 AND f.fifiNroFicha = 2 AND f.fifiHoraPre = '08:24:00'"));

            // The first browser asks again for the same doctor and is now refused, because that
            // patient already holds a ficha with doctor 101.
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
            // Emits once with doctor 108; after that the counts below must stay at 1.
            Emitir("M-1012", "1012", 1012, 108, 8, 1);
            Assert.Equal(1, Contar("FROM fiServicio WHERE fiserMedico = 108"));
            Navegador n = Horarios("M-1013", "1013", "8");
            // The schedule is no longer offered, so the test then calls frmEmitirFicha directly
            // with its underscored parameters to check that the server refuses too.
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
            // With one ficha already booked today the next one is second in line, so it starts one
            // interval after 08:00; 210 / 9 is 23.33, and the remainder is dropped, giving 08:23.
            // The details page is opened without signing in.
            Base.Ficha(1099, 1099, 103, 0, "A");
            Assert.Equal("08:23", Celda(new Navegador().Get(DatosFicha(1001, 103, 3, 2)), "hora-presentacion"));
        }

        [Fact]
        public void Un_estudiante_en_modo_DIA_pide_solo_el_horario_de_hoy_y_hasta_la_hora_de_inicio()
        {
            // Exactly one doctor and weekday pair may remain in the list.
            string html = Horarios("M-1020", "1020", "1").Html;
            // Asegurados en NORMAL, estudiantes en DIA: el horario de otro dia no se ofrece al estudiante, ni el
            // del medico 104, que empezo a las 00:00 (aunque termina a las 23:59:59).
            Assert.Equal(new[] { "101, " + Hoy }, Regex.Matches(html, @"elegirHorario\((\d+, \d+),").Select(m => m.Groups[1].Value).ToArray());
        }

        [Fact]
        public void Dos_usuarios_a_la_vez_Emitir_y_validar_horario_usan_los_datos_de_cada_uno()
        {
            // Both browsers open their schedules before anything else happens, so their pages are
            // loaded before the seeded ficha exists.
            Navegador raul = Horarios("M-1014", "1014", "1");
            Navegador sara = Horarios("M-1015", "1015", "1");
            Base.Ficha(1014, 1014, 102, 0, "A"); // Raul saca otra por caja mientras tanto
            sara.Get(DatosFicha(1015, 102, 2, 1));
            raul.Get(DatosFicha(1014, 102, 2, 1));
            // The second user emits first and must see a page with their own name, not the one
            // whose details were loaded last.
            sara.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            Assert.Equal("/Presentacion/frmEmitirFicha.aspx", sara.Url.AbsolutePath);
            Assert.Contains("Sara Quiroga Lima", sara.Html);
            raul.Post(new() { ["btnEmitirFicha"] = "Emitir ficha" });
            // The first user is then refused for the ficha seeded in between, and the page still
            // names that user.
            Assert.Contains($"jAlert('El Asegurado ya tiene 1  ficha para el {Navegador.Hoy}<br>', 'Mensaje');", raul.Html);
            Assert.Contains("Raul Ibanez Toledo", raul.Html);

            // Otro usuario abre los horarios de manana: el WebMethod de Raul sigue contando sus fichas de hoy.
            raul.Get($"/Presentacion/frmHorarios.aspx?especialidad=2&afiliado=1014&fecha={Navegador.Hoy}");
            // The other user's request for tomorrow comes last, right before the WebMethod, so any
            // value it left behind would show up in the first user's answer.
            sara.Get($"/Presentacion/frmHorarios.aspx?especialidad=2&afiliado=1015&fecha={DateTime.Today.AddDays(1):dd/MM/yyyy}");
            Assert.Equal("{\"d\":\"El asegurado ya tiene 1 ficha con el mismo médico, porfavor seleccione otro.\"}",
                raul.PostJson("/Presentacion/frmHorarios.aspx/validar_horario", "{\"titular\":\"1014\",\"medico\":102}"));
        }

        [Fact]
        public void Con_pedidos_simultaneos_de_dos_usuarios_cada_pagina_muestra_los_datos_de_su_usuario()
        {
            string fecha = Navegador.Hoy;
            // Each URL is paired with text that only that user's page should contain; the last two
            // expect the exact contents of the errores div.
            var paginas = new (string url, string propio)[]
            {
                ($"/Presentacion/frmEspecialidad.aspx?afiliado=1001&fechaconsulta={fecha}", "Juan Perez Rojas"),
                ($"/Presentacion/frmEspecialidad.aspx?afiliado=1010&fechaconsulta={fecha}", "Ana Rivero Salvatierra"),
                ($"/Presentacion/frmHorarios.aspx?especialidad=1&afiliado=1001&fecha={fecha}", "Juan Perez Rojas"),
                ($"/Presentacion/frmHorarios.aspx?especialidad=1&afiliado=1010&fecha={fecha}", "Ana Rivero Salvatierra"),
                (DatosFicha(1001, 103, 3, 2), "Juan Perez Rojas"),
                (DatosFicha(1010, 103, 3, 2), "Ana Rivero Salvatierra"),
                // Contrato vencido, y un horario que no se abre (sin motivo que mostrar).
                ($"/Presentacion/frmEmitirFicha.aspx?_afiliado=1003&_especialidad=1&_medico=101&_consultorio=1&_dia={Hoy}&_turno=1&fecha_sol={fecha}", "<div class=\"errores\">Contrato no vigente<br></div>"),
                ($"/Presentacion/frmEmitirFicha.aspx?_afiliado=1001&_especialidad=1&_medico=104&_consultorio=2&_dia={Hoy}&_turno=1&fecha_sol={fecha}", "<div class=\"errores\"></div>"),
            };
            // Runs 80 GETs, 16 at a time, cycling through the 8 pages (10 requests each), each
            // with a new Navegador; any URL whose body lacks its own text is collected, so an
            // empty result means no page showed another user's data.
            string[] mal = Enumerable.Range(0, 80).AsParallel().WithDegreeOfParallelism(16)
                .Select(i => paginas[i % paginas.Length])
                .Where(p => !new Navegador().Get(p.url).Contains(p.propio)).Select(p => p.url).ToArray();
            Assert.Empty(mal);
        }
    }
}
