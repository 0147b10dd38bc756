// The host's object in the web application's domain (made by ApplicationHost.CreateApplicationHost): opens the
// farm there and runs each request through ASP.NET.
using System;
using System.Web;
using System.Web.Hosting;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Host
{
    public class AppHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string farmPath, string setupPath)
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farmPath);
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
            HostingEnvironment.RegisterVirtualPathProvider(new SharedFolderPathProvider());
            HttpApplication.RegisterModule(typeof(UserModule));
            HttpApplication.RegisterModule(typeof(ListFolderModule));
            SPFarm.Open(farmPath);
        }

        public ResponseData Process(RequestData request)
        {
            WorkerRequest worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            return worker.WaitForResponse();
        }
    }
}
