/*
 * On page load, runs the base skin handler and then gives the dnnNAV control data attributes for a
 * filterable, inset list view.
 */
using System;

namespace Com.Sysato.MultiFunction
{
    public partial class MobileHome : SkinBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            dnnNAV.Attributes.Add("data-role", "listview");
            dnnNAV.Attributes.Add("data-inset", "true");
            dnnNAV.Attributes.Add("data-filter", "true");
            dnnNAV.Attributes.Add("Test", "value");
        }
    }
}
