using System;
using DotNetNuke.UI.Skins;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for the home page; inherits all rendering from the platform's Skin base class.
    /// </summary>
    public partial class Home : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
