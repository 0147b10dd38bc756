// The host's object in the web application's domain (made by ApplicationHost.CreateApplicationHost): opens the
// farm there and runs each request through ASP.NET.
using System;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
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
            HttpApplication.RegisterModule(typeof(AbortModule));
            SPFarm.Open(farmPath);
        }

        public ResponseData Process(RequestData request)
        {
            WorkerRequest worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            // A catch-all that caught a page's Response.End (a redirect's ThreadAbortException) leaves Mono's thread
            // with the abort pending (Mono does not raise it again at the catch's end). It is cancelled here: left, it
            // ends this thread's next request (an empty page) or, on its way back to the listener's domain, the host.
            if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
                Thread.ResetAbort();
            return worker.WaitForResponse();
        }
    }

    /// <summary>Response.End (Server.Transfer's, a redirect's) ends a request by aborting its thread. Where a page's code
    /// catches that abort, .NET raises it again at the catch's end; Mono at times leaves it pending and the page goes on
    /// (its output after the transferred page's). A page whose abort is still pending after its events, or before it
    /// renders, ends there, as on .NET.</summary>
    public class AbortModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.PreRequestHandlerExecute += delegate
            {
                Page page = application.Context.Handler as Page;
                if (page == null)
                    return;
                EventHandler end = delegate
                {
                    if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) == 0)
                        return;
                    Thread.ResetAbort();
                    application.Context.Response.End();
                };
                page.LoadComplete += end;
                page.PreRenderComplete += end;
            };
        }

        public void Dispose() { }
    }
}
