using System;
using DotNetNuke.UI.Skins;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for the home page; inherits all rendering from the platform's Skin base class.
    /// </summary>
    public class Home : Skin
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
