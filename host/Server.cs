// IIS's part: an HttpListener on 127.0.0.1 whose requests are served by the web application's domain; when ASP.NET
// unloads that domain (web.config or bin changed), a new one is made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Hosting;

namespace ElriFen.Host
{
    public class Server
    {
        private readonly string webRoot;
        private readonly string farmPath;
        private readonly string setupPath;
        /// <summary>
        /// Built lazily by Host() and set back to null after its domain unloads, so the next
        /// request makes a new one.
        /// </summary>
        private AppHost host;

        public Server(string webRoot, string farmPath, string setupPath)
        {
            this.webRoot = webRoot;
            this.farmPath = farmPath;
            this.setupPath = setupPath;
        }

        /// <summary>Serves the port and each web application's port (Central Administration's too), as far as they are free.</summary>
        public void Serve(int port, IEnumerable<Uri> applications)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string served = "http://127.0.0.1:" + port + "/";
            foreach (Uri url in applications)
            {
                try { listener.Prefixes.Add("http://127.0.0.1:" + url.Port + "/"); }
                catch (Exception ex) { Console.Error.WriteLine("Not serving " + url + ": " + ex.Message); continue; }
                if (url.Port != port) served += ", http://127.0.0.1:" + url.Port + "/";
            }
            Console.WriteLine("Serving " + webRoot + " on " + served);
            // Requests are served one at a time on this thread, but a web service under /_vti_bin/ is answered (on a
            // thread of the pool) while the page that calls it waits.
            var pages = new System.Collections.Concurrent.BlockingCollection<HttpListenerContext>();
            // The receiving thread loops forever; as a background thread it does not keep the
            // process alive on its own.
            new System.Threading.Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    if (context.Request.Url.AbsolutePath.Contains("/_vti_bin/"))
                        System.Threading.ThreadPool.QueueUserWorkItem(state => Serve(context));
                    else
                        pages.Add(context);
                }
            }) { IsBackground = true }.Start();
            // CompleteAdding is never called on pages, so this loop and the call to Serve never
            // return.
            foreach (HttpListenerContext context in pages.GetConsumingEnumerable())
                Serve(context);
        }

        /// <summary>
        /// Any failure while reading, processing or writing is logged to standard error and the
        /// connection is aborted, so the client gets no error page.
        /// </summary>
        private void Serve(HttpListenerContext context)
        {
            try
            {
                Respond(context.Response, Process(Read(context.Request)));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                context.Response.Abort();
            }
        }

        /// <summary>
        /// A request that meets an unloaded domain is retried once on a freshly made host. A second
        /// failure propagates to Serve.
        /// </summary>
        private ResponseData Process(RequestData request)
        {
            try
            {
                return Host().Process(request);
            }
            catch (AppDomainUnloadedException)
            {
                host = null;
                return Host().Process(request);
            }
        }

        private AppHost Host()
        {
            if (host == null)
            {
                // CreateApplicationHost makes a new application domain for webRoot at virtual path
                // "/". Start runs right after, so no request reaches a host that has not been
                // started.
                host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", webRoot);
                host.Start(farmPath, setupPath);
            }
            return host;
        }

        /// <summary>
        /// Copies everything the web application's domain needs out of the listener request. The
        /// path is unescaped, so "/a%20b.aspx" becomes "/a b.aspx". The query loses its leading
        /// "?". A request without a body gets an empty array, never null.
        /// </summary>
        private static RequestData Read(HttpListenerRequest request)
        {
            RequestData data = new RequestData
            {
                Verb = request.HttpMethod,
                Path = Uri.UnescapeDataString(request.Url.AbsolutePath),
                Query = request.Url.Query.TrimStart('?'),
                RawUrl = request.RawUrl,
                RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                RemotePort = request.RemoteEndPoint.Port,
                LocalAddress = request.LocalEndPoint.Address.ToString(),
                LocalPort = request.LocalEndPoint.Port,
                ServerName = request.Url.Host,
            };
            // The headers collection's indexer gives a repeated header's values joined with
            // commas, so each name becomes one entry.
            foreach (string name in request.Headers.AllKeys)
                data.Headers.Add(new[] { name, request.Headers[name] });
            using (MemoryStream body = new MemoryStream())
            {
                if (request.HasEntityBody)
                    request.InputStream.CopyTo(body);
                data.Body = body.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Content-Length, Transfer-Encoding, Connection and Keep-Alive from the application are
        /// dropped, because the listener sets the length itself from the body below.
        /// </summary>
        private static void Respond(HttpListenerResponse response, ResponseData data)
        {
            response.StatusCode = data.Status;
            if (!string.IsNullOrEmpty(data.StatusDescription))
                response.StatusDescription = data.StatusDescription;
            foreach (string[] header in data.Headers)
            {
                string name = header[0].ToLowerInvariant();
                // Mono's HttpResponse names no charset unless the page read Response.Charset; ASP.NET's text is UTF-8.
                if (name == "content-type")
                    response.ContentType = header[1].StartsWith("text/") && !header[1].Contains("charset=") ? header[1] + "; charset=utf-8" : header[1];
                else if (name != "content-length" && name != "transfer-encoding" && name != "connection" && name != "keep-alive")
                    response.Headers.Add(header[0], header[1]);
            }
            // Body must not be null here; the whole body is written in one piece and then the
            // response is closed.
            response.ContentLength64 = data.Body.Length;
            response.OutputStream.Write(data.Body, 0, data.Body.Length);
            response.Close();
        }
    }
}
