<%@ Control Language="C#" AutoEventWireup="true" Inherits="Com.Sysato.MultiFunction.TwoColumn" %>
<div id="ContentPane" runat="server"></div>
