<%@ Control Language="C#" AutoEventWireup="true" Inherits="Com.Sysato.MultiFunction.Edit" %>
<div id="ContentPane" runat="server"></div>
