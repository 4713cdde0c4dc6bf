<%@ Page Title="Registrarse" Language="C#" MasterPageFile="~/Site.Master" Inherits="Fichas.Account.Register" %>
<asp:Content ID="HeaderContent" runat="server" ContentPlaceHolderID="HeadContent" />
<asp:Content ID="BodyContent" runat="server" ContentPlaceHolderID="MainContent">
    <h2>Crear una cuenta</h2>
    <asp:CreateUserWizard ID="RegisterUser" runat="server" OnCreatedUser="RegisterUser_CreatedUser"
        CreateUserButtonText="Crear usuario" UserNameLabelText="Usuario:" PasswordLabelText="Contraseña:"
        ConfirmPasswordLabelText="Confirme la contraseña:" EmailLabelText="Correo:">
        <WizardSteps>
            <asp:CreateUserWizardStep ID="RegisterUserWizardStep" runat="server" Title="" />
            <asp:CompleteWizardStep runat="server" />
        </WizardSteps>
    </asp:CreateUserWizard>
</asp:Content>
