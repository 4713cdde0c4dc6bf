<%@ Page Title="Ficha" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.Presentacion.frmEmitirFicha" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <% if (nro_ficha_ > 0) { var medico = buscar_persona(medico_.fimeCodigo); %>
    <h2>Ficha Nro. <span class="nro-ficha"><%= nro_ficha_ %></span></h2>
    <table class="ficha">
        <tr><th>Paciente</th><td><%= persona_ == null ? "" : persona_.adperNombreCompleto %></td></tr>
        <tr><th>Titular</th><td><%= titular_ == null ? "" : titular_.adperNombreCompleto %></td></tr>
        <tr><th>Especialidad</th><td><%= especialidad_.fiespDescripcion %></td></tr>
        <tr><th>Médico</th><td><%= medico == null ? "" : medico.adperNombreCompleto %></td></tr>
        <tr><th>Consultorio</th><td><%= consultorio_.ficonDescripcion %></td></tr>
        <tr><th>Fecha de presentación</th><td><%= fecha_presentacion_.ToString("dd/MM/yyyy") %></td></tr>
        <tr><th>Hora de presentación</th><td class="hora-presentacion"><%= hora_pre_.ToString(@"hh\:mm") %></td></tr>
        <tr><th>Hora de atención</th><td><%= hora_at_.ToString(@"hh\:mm") %></td></tr>
    </table>
    <asp:Button ID="btnImprimir" runat="server" Text="Imprimir" OnClientClick="window.print(); return false;" />
    <% } else { %>
    <h2>No se emitió la ficha</h2>
    <div class="errores"><%= Fichas.Control.Tools.VariablesEstaticas.ConvertirAcadena(listListaErrores) %></div>
    <% } %>
</asp:Content>
