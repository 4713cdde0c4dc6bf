<%@ Page Language="C#" Inherits="Fichas.Presentacion.frmHorarios" %>
<%@ Import Namespace="Fichas.Datos.Fichas" %>
<%@ Import Namespace="Fichas.Control.Fichas" %>
<%@ Import Namespace="Fichas.Control.Administracion" %>
<%@ Import Namespace="Fichas.Control.Tools" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Fichas - Horarios</title>
    <link rel="stylesheet" href="../Scripts/lib/jquery-ui.min.css" />
    <script src="../Scripts/lib/jquery.min.js"></script>
    <script src="../Scripts/lib/jquery-ui.min.js"></script>
    <script src="../Scripts/lib/jquery.alerts.js"></script>
    <script>
        // Valida el horario elegido con el WebMethod de la pagina; sin mensaje, pasa a los datos de la ficha.
        function elegirHorario(medico, dia, consultorio, turno) {
            var paciente = document.getElementById('txtPaciente').value;
            PageMethods.validar_horario(paciente, medico, function (mensaje) {
                if (mensaje) { jAlert(mensaje, 'Mensaje'); return; }
                location.href = 'frmDatosFicha.aspx?afiliado=' + paciente + '&medico=' + medico +
                    '&especialidad=<%= especialidad.fiespCodigo %>&dia=' + dia + '&consultorio=' + consultorio +
                    '&turno=' + turno + '&fecha_sol=<%= fecha_solicitud.ToString("dd/MM/yyyy") %>';
            });
        }
    </script>
</head>
<body>
    <form id="form" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <h1>Horarios de <%= especialidad.fiespDescripcion %></h1>
        <p>
            Titular: <asp:TextBox ID="txtTitular" runat="server" ReadOnly="true" Columns="8" />
            Paciente: <asp:TextBox ID="txtPaciente" runat="server" ReadOnly="true" Columns="8" />
            <%= persona == null ? "" : persona.adperNombreCompleto %>
        </p>
        <table class="horarios">
            <tr><th>Día</th><th>Turno</th><th>Horario</th><th>Consultorio</th><th>Médico</th><th>Fichas disponibles</th><th></th></tr>
            <% foreach (Horario h in obtener_horarios_por_especialidad() ?? new System.Collections.Generic.List<Horario>()) {
                   if (!validar_horario_listado(h)) continue;
                   var medico = new CPersona().buscar(h.fihoCodigoMedico); %>
            <tr>
                <td><%= System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)h.fihoDia) %></td>
                <td><%= h.fihoTurno %></td>
                <td><%= h.fihoHoraI.ToString(@"hh\:mm") %> - <%= h.fihoHoraF.ToString(@"hh\:mm") %></td>
                <td><%= new CConsultorio().buscar(h.fihoCodigoConsultorio).ficonDescripcion %></td>
                <td><%= medico == null ? "" : medico.adperNombreCompleto %></td>
                <td class="cupos"><%= obtener_cupos_disponibles_web(h, VariablesEstaticas.OBTENER_FECHA_POR_DIA(h.fihoDia)) %></td>
                <td><button type="button" onclick="elegirHorario(<%= h.fihoCodigoMedico %>, <%= h.fihoDia %>, <%= h.fihoCodigoConsultorio %>, <%= h.fihoTurno %>)">Elegir</button></td>
            </tr>
            <% } %>
        </table>
    </form>
</body>
</html>
