<%@ Page Title="Acerca de" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.About" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Acerca de</h2>
    <p>Fichas: los afiliados del seguro de salud solicitan en línea una ficha numerada para ser atendidos por un médico.</p>
</asp:Content>
