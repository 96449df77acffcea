using System;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for the home page; SkinBase's Page_Load adds jQuery and the lightbox.
    /// </summary>
    public partial class Home : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
