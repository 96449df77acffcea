using System;
using DotNetNuke.Framework; 
using DotNetNuke.UI.Skins;
using DotNetNuke.Web.Client.ClientResourceManagement; 

namespace Com.Sysato.MultiFunction
{
	public class SkinBase : Skin
	{				
		protected void Page_Load(object sender, EventArgs e)
		{
			RegisterJavaScript ();
		}

		private void RegisterJavaScript()
		{
			jQuery.RequestRegistration (); 
			// The lightbox script depends on jQuery, so jQuery is requested on every page that
			// uses this base.
			ClientResourceManager.RegisterScript (this.Page, "/portals/_default/skins/multifunction/js/ob/orangebox.min.js");
		}						
	}
}
