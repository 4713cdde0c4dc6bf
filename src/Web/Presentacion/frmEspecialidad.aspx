<%@ Page Language="C#" Inherits="Fichas.Presentacion.frmEspecialidad" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Fichas - Especialidad</title>
    <link rel="stylesheet" href="../Scripts/lib/jquery-ui.min.css" />
    <script src="../Scripts/lib/jquery.min.js"></script>
    <script src="../Scripts/lib/jquery-ui.min.js"></script>
    <script src="../Scripts/lib/jquery.alerts.js"></script>
</head>
<body>
    <form id="form" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h1>Elija la especialidad</h1>
        <p>
            <asp:Label ID="Label2" runat="server" Text="Afiliado:" AssociatedControlID="txt_afiliado" />
            <asp:TextBox ID="txt_afiliado" runat="server" ReadOnly="true" Columns="8" />
            <span class="nombre"><%= persona_ == null ? "" : persona_.adperNombreCompleto %></span>
        </p>
        <p>
            <asp:Label ID="Label1" runat="server" Text="Fecha:" AssociatedControlID="txtFecha" />
            <asp:TextBox ID="txtFecha" runat="server" Columns="10" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtFecha" ErrorMessage="Ingrese la fecha" />
        </p>
        <asp:RadioButtonList ID="rbtEspecialidades" runat="server" />
        <asp:Button ID="btnSiguiente" runat="server" Text="Siguiente" OnClick="btnSiguiente_Click" />
    </form>
</body>
</html>
