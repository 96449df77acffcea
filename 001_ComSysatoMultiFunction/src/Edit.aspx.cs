using System;
using DotNetNuke.UI.Skins;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for editing pages; inherits all rendering from the platform's Skin base class.
    /// </summary>
    public partial class Edit : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
