<%@ Application Codebehind="Global.asax.cs" Inherits="GetClientSetting.WebApiApplication" Language="C#" %>
