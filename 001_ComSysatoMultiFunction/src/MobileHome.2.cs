using System;
using DotNetNuke.Services.Localization;

namespace Com.Sysato.MultiFunction
{
	public partial class MobileHome : SkinBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			//first call the parent class' page load
			base.Page_Load (sender, e);

			//then set the attributes of the NAV Ul
			dnnNAV.Attributes.Add ("data-role", "listview");
			// These attributes make the mobile framework show the navigation list inset, with a
			// filter box.
			dnnNAV.Attributes.Add ("data-inset", "true");
			dnnNAV.Attributes.Add ("data-filter", "true");
			dnnNAV.Attributes.Add ("Test", "value");
		}
	}
}
