<%@ Application Codebehind="Global.asax.cs" Inherits="VELLAREX.WebApiApplication" Language="C#" %>
