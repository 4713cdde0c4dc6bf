<%@ Application Inherits="Fichas.Global" Language="C#" %>
