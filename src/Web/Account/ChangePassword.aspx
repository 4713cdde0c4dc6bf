<%@ Page Title="Cambiar contraseña" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.Account.ChangePassword" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Cambiar contraseña</h2>
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" SuccessPageUrl="~/Account/ChangePasswordSuccess.aspx"
        ContinueDestinationPageUrl="~/Account/ChangePasswordSuccess.aspx" SuccessTitleText="Contraseña cambiada"
        SuccessText="Su contraseña se cambió." ContinueButtonText="Continuar" CancelButtonText="Cancelar"
        ChangePasswordTitleText="" PasswordLabelText="Contraseña actual:" NewPasswordLabelText="Nueva contraseña:"
        ConfirmNewPasswordLabelText="Confirme la nueva contraseña:" ChangePasswordButtonText="Cambiar contraseña"
        CancelDestinationPageUrl="~/" ChangePasswordFailureText="Contraseña incorrecta o nueva contraseña no válida." />
</asp:Content>
