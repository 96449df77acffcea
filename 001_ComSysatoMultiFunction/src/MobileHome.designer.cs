namespace Com.Sysato.MultiFunction
{
    public partial class MobileHome
    {
        /// <summary>
        /// The menu's ul in MobileHome.ascx.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dnnNAV;
    }
}
