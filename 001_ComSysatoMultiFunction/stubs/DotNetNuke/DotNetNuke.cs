// Stand-in for the DotNetNuke CMS, which can't be had here: only the members that the layouts
// call. The script includes are registered with ASP.NET's own ClientScriptManager, which renders
// them in the order of the calls.
using System.Web;
using System.Web.UI;

namespace DotNetNuke.UI.Skins
{
    /// <summary>
    /// The base of a page layout, loaded into the page as a user control.
    /// </summary>
    public class Skin : UserControl
    {
    }
}

namespace DotNetNuke.Framework
{
    public static class jQuery
    {
        /// <summary>
        /// Registers jQuery as a script include on the page of the current request.
        /// </summary>
        public static void RequestRegistration()
        {
            var page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterClientScriptInclude(typeof(jQuery), "jQuery", "/js/jquery.min.js");
        }
    }
}

namespace DotNetNuke.Web.Client.ClientResourceManagement
{
    public static class ClientResourceManager
    {
        /// <summary>
        /// Registers the file as a script include on the page.
        /// </summary>
        public static void RegisterScript(Page page, string filePath)
        {
            page.ClientScript.RegisterClientScriptInclude(typeof(ClientResourceManager), filePath, filePath);
        }
    }
}
