/*
 * Gives several DotNetNuke skins a shared base that, on every page load, requests jQuery and
 * registers the orangebox script with the client resource manager.
 */
using System;
using DotNetNuke.Framework;
using DotNetNuke.Web.Client.ClientResourceManagement;

namespace Com.Sysato.MultiFunction {
    public class SkinBase : DotNetNuke.UI.Skins.Skin {
        protected void Page_Load(object sender, EventArgs e) {
            RegisterJavaScript();
        }
        void RegisterJavaScript() {
            jQuery.RequestRegistration();
            // The path is root-relative and fixed, so every derived skin loads the same script
            // file under the default portal folder.
            ClientResourceManager.RegisterScript(this.Page, "/portals/_default/skins/multifunction/js/ob/orangebox.min.js");
        }
    }
    public partial class Popupskin : SkinBase { }
    public partial class Edit : SkinBase { }
    public partial class TwoColumn : SkinBase { }
    public partial class Home : SkinBase { }
} 
