<%@ Page Language="C#" Inherits="Fichas.Presentacion.frmDatosFicha" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Fichas - Datos de la ficha</title>
    <link rel="stylesheet" href="../Scripts/lib/jquery-ui.min.css" />
    <script src="../Scripts/lib/jquery.min.js"></script>
    <script src="../Scripts/lib/jquery-ui.min.js"></script>
    <script src="../Scripts/lib/jquery.alerts.js"></script>
</head>
<body>
    <form id="form" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h1>Datos de la ficha</h1>
        <% var medico = buscar_persona(medico_.fimeCodigo); %>
        <table class="ficha">
            <tr><th>Paciente</th><td><%= persona_ == null ? "" : persona_.adperNombreCompleto %></td></tr>
            <tr><th>Titular</th><td><%= titular_ == null ? "" : titular_.adperNombreCompleto %></td></tr>
            <tr><th>Especialidad</th><td><%= especialidad_ == null ? "" : especialidad_.fiespDescripcion %></td></tr>
            <tr><th>Médico</th><td><%= medico == null ? "" : medico.adperNombreCompleto %></td></tr>
            <tr><th>Consultorio</th><td><%= consultorio_ == null ? "" : consultorio_.ficonDescripcion %></td></tr>
            <tr><th>Fecha de presentación</th><td><%= fecha_presentacion_.ToString("dd/MM/yyyy") %></td></tr>
            <tr><th>Hora de presentación</th><td class="hora-presentacion"><%= hora_presentacion_.ToString(@"hh\:mm") %></td></tr>
            <tr><th>Hora de atención</th><td><%= hora_atencion_.ToString(@"hh\:mm") %></td></tr>
            <tr><th>Nro. de ficha</th><td class="nro-ficha"><%= nro_ficha_ %></td></tr>
        </table>
        <asp:Button ID="btnEmitirFicha" runat="server" Text="Emitir ficha" OnClick="btnEmitirFicha_Click" />
        <asp:Button ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" CausesValidation="false" />
    </form>
</body>
</html>
