// Example host, in the place of the CMS: runs ASP.NET in this process under the part's folder and
// prints Default.aspx with the layout named on the command line loaded into it.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace Com.Sysato.MultiFunction.Host
{
    public class Host : MarshalByRefObject
    {
        public void Render(string layout)
        {
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Default.aspx", "layout=" + layout, Console.Out));
            Console.Out.Flush();
        }

        static void Main(string[] args)
        {
            var site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
            host.Render(args[0]);
        }
    }
}
