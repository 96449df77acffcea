/*
 * Each layout is rendered by starting the host program under mono as a separate process and
 * reading the whole page it prints to standard output. The tests then check that page's script
 * includes, in the order they appear. The host's path comes from the assembly metadata keyed
 * "Host".
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Com.Sysato.MultiFunction.Tests
{
    public class LayoutTests
    {
        const string Lightbox = "/portals/_default/skins/multifunction/js/ob/orangebox.min.js";

        [Theory]
        [InlineData("Home")]
        [InlineData("Edit")]
        [InlineData("TwoColumn")]
        [InlineData("PopupSkin")]
        public void TheLayoutRegistersJQueryAndThenTheLightbox(string layout)
        {
            // ScriptIncludes keeps page order, so this fails if jQuery comes after the lightbox or
            // if any other include appears.
            Assert.Equal(new[] { "/js/jquery.min.js", Lightbox }, ScriptIncludes(Render(layout)));
        }

        [Fact]
        public void MobileHomeMakesItsMenuAnInsetFilteredListAndKeepsTheScripts()
        {
            var page = Render("MobileHome");
            // The id pattern accepts any prefix before dnnNAV, so the test does not depend on the
            // client id that ASP.NET builds.
            Assert.Matches("<ul id=\"[^\"]*dnnNAV\" data-role=\"listview\" data-inset=\"true\" data-filter=\"true\" Test=\"value\">", page);
            Assert.Equal(new[] { "/js/jquery.min.js", Lightbox }, ScriptIncludes(page));
        }

        /// <summary>
        /// This only matches script tags whose first attribute is src.
        /// </summary>
        static string[] ScriptIncludes(string page) =>
            Regex.Matches(page, "<script src=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        static string Render(string layout)
        {
            var host = typeof(LayoutTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "Host").Value;
            // The host path is quoted so that spaces survive, and the layout becomes the host's
            // args[0].
            using var mono = Process.Start(new ProcessStartInfo("mono", $"\"{host}\" {layout}") { RedirectStandardOutput = true });
            // Standard output is read to the end before waiting, so a full pipe cannot block the
            // child.
            var page = mono.StandardOutput.ReadToEnd();
            mono.WaitForExit();
            // The captured page is the failure message, so a render error shows its output.
            Assert.True(mono.ExitCode == 0, page);
            return page;
        }
    }
}
