using System;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for two-column pages; SkinBase's Page_Load adds jQuery and the lightbox.
    /// </summary>
    public partial class TwoColumn : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
