<%@ Control Language="C#" AutoEventWireup="true" Inherits="Com.Sysato.MultiFunction.Popupskin" %>
<div id="ContentPane" runat="server"></div>
