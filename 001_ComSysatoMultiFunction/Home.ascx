<%@ Control Language="C#" AutoEventWireup="true" Inherits="Com.Sysato.MultiFunction.Home" %>
<div id="ContentPane" runat="server"></div>
