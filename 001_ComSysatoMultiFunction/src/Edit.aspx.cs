using System;

namespace Com.Sysato.MultiFunction {
    /// <summary>
    /// Layout for editing pages; SkinBase's Page_Load adds jQuery and the lightbox.
    /// </summary>
    public partial class Edit : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
