<%@ Page Language="C#" %>
<%-- Example page: loads the layout named in the query string into its form, as the CMS loads a page's skin. --%>
<script runat="server">
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        Layout.Controls.Add(LoadControl("~/" + Request.QueryString["layout"] + ".ascx"));
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Layout</title></head>
<body>
<form id="Form" runat="server"><asp:PlaceHolder ID="Layout" runat="server" /></form>
</body>
</html>
