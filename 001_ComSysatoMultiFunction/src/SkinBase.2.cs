using System;
using DotNetNuke.UI.Skins;
using DotNetNuke.Web.Client.ClientResourceManagement;

namespace Com.Sysato.MultiFunction
{
    public class SkinBase : Skin
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterJavaScript();
        }

        private void RegisterJavaScript()
        {
            // jQuery is requested before the lightbox script is registered, since that script is a
            // jQuery plugin and needs jQuery on the page.
            DotNetNuke.Framework.jQuery.RequestRegistration();
            ClientResourceManager.RegisterScript(this.Page, "/portals/_default/skins/multifunction/js/ob/orangebox.min.js");
        }
    }
}
