<%@ Page Language="C#" Inherits="Fichas.Scripts.simpletooltip.tooltip" %>
<!DOCTYPE html>
<html>
<head><title>Tooltip</title></head>
<body>
    <p><span title="Número de ficha asignado por orden de llegada">Nro. de ficha</span></p>
    <p><span title="Hora a la que debe presentarse en el consultorio">Hora de presentación</span></p>
</body>
</html>
