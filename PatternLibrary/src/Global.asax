<%@ Application Codebehind="Global.asax.cs" Inherits="PatternLibrary.MvcApplication" Language="C#" %>
