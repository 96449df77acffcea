<%@ Control Language="C#" AutoEventWireup="true" Inherits="Com.Sysato.MultiFunction.MobileHome" %>
<ul id="dnnNAV" runat="server"></ul>
<div id="ContentPane" runat="server"></div>
