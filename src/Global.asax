<%@ Application Inherits="Dallefen.MvcApplication" Language="C#" %>
