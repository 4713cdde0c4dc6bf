<%@ Page Title="Iniciar sesión" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.Account.Login" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Iniciar sesión</h2>
    <asp:Login ID="LoginUser" runat="server" OnLoggedIn="LoginUser_LoggedIn" TitleText="" UserNameLabelText="Usuario:" PasswordLabelText="Contraseña:"
        LoginButtonText="Iniciar sesión" RememberMeText="Recordarme" FailureText="Usuario o contraseña incorrectos." />
    <p>¿No tiene cuenta? <asp:HyperLink ID="RegisterHyperLink" runat="server" EnableViewState="false">Regístrese</asp:HyperLink></p>
</asp:Content>
