<%@ Page Language="C#" Inherits="Fichas.Scripts.tooltip.tooltip_test" %>
<!DOCTYPE html>
<html>
<head><title>Prueba de tooltip</title></head>
<body>
    <h1>Prueba de tooltip</h1>
    <p>Pase el ratón sobre los elementos:</p>
    <button type="button" title="Solicite su ficha por internet">Fichas</button>
    <a href="../../Presentacion/frmIniciarSession.aspx" title="Ir al inicio de sesión">Iniciar sesión</a>
</body>
</html>
