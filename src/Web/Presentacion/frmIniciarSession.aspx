<%@ Page Language="C#" Inherits="Fichas.Presentacion.frmIniciarSession" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Fichas - Iniciar sesión</title>
</head>
<body>
    <form id="form" runat="server">
        <img src="<%= ResolveUrl("~/" + new Fichas.Control.Administracion.CTipoProyectoXML().obtenerLogo()) %>" alt="Logo" />
        <h1><%= new Fichas.Control.Administracion.CTipoProyectoXML().obtenerTipoProyecto() %></h1>
        <p>
            Usuario:
            <asp:TextBox ID="txtafafiCodigo" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtafafiCodigo" ErrorMessage="Ingrese su usuario" />
        </p>
        <p>
            Contraseña:
            <asp:TextBox ID="txtafafiMatricula" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtafafiMatricula" ErrorMessage="Ingrese su contraseña" />
        </p>
        <p>
            Fecha de la consulta:
            <asp:TextBox ID="dttFecha" runat="server" Columns="10" />
        </p>
        <asp:Button ID="btnIngresar" runat="server" Text="Ingresar" OnClick="btnIngresar_Click1" />
        <div class="errores"><%= Fichas.Control.Tools.VariablesEstaticas.ConvertirAcadena(listListaErrores) %></div>
        <p><a href="<%= ResolveUrl("~/" + new Fichas.Control.Administracion.CTipoProyectoXML().obtenerUrlManuales()) %>">Manuales</a></p>
    </form>
</body>
</html>
