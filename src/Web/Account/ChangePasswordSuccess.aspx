<%@ Page Title="Contraseña cambiada" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.Account.ChangePasswordSuccess" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Cambiar contraseña</h2>
    <p>Su contraseña se cambió correctamente.</p>
</asp:Content>
