// The host program (host/bin/Debug/Host.exe) serving the SharePoint web root (sites/sharepoint) on a free port of
// 127.0.0.1, on a farm file the test writes; requests go to it over HTTP, as a browser's or an Office client's do.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>Get and Post return the reply's body (a redirect's location when the request does not follow it).</summary>
    public sealed class RunningHost : IDisposable
    {
        /// <summary>
        /// Temporary folder unique to this instance that holds the farm file; Dispose deletes it
        /// with everything in it.
        /// </summary>
        readonly string folder;
        readonly Process host;

        /// <summary>farm: the farm file's text for the host's URL ("http://127.0.0.1:port/"); webRoot: the folder under sites/ it serves.</summary>
        public RunningHost(Func<string, string> farm, string webRoot = "sharepoint")
        {
            // The "N" format gives the GUID as 32 hex digits without dashes, so parallel hosts
            // never share a folder.
            folder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Binding to port 0 makes the operating system pick a free loopback port. The listener
            // is stopped at once so the host process can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            FarmPath = Path.Combine(folder, "farm.xml");
            File.WriteAllText(FarmPath, farm(Url));

            string root = RepositoryRoot;
            // Mono gets the host's path, the farm file, the served web root and the port. The
            // three paths are quoted so that a space in them does not split an argument.
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\" {3}",
                Path.Combine(root, "host", "bin", "Debug", "Host.exe"), FarmPath, Path.Combine(root, "sites", webRoot), port))
            {
                // Shell execution must be off for the output streams to be redirected and for
                // EnvironmentVariables to take effect.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            host = Process.Start(start);
            string line;
            // Blocks until the host prints a line starting with "Serving", its sign that it is
            // ready, and discards any earlier lines. ReadLine returns null if the host exits
            // first.
            while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("Serving"))
            {
            }
            // A null line means standard output closed before the ready line, so the host failed
            // to start and the constructor fails the test.
            Assert.NotNull(line);
            // Both pipes keep being read, errors asynchronously and output on a background thread,
            // so the host never stalls on a full pipe. A background thread does not keep the test
            // process alive.
            host.BeginErrorReadLine();
            new Thread(() => host.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public string FarmPath { get; private set; }

        /// <summary>
        /// Climbs from the test assembly's base directory through its parents until one holds
        /// ElriFen.sln. The trailing separator is trimmed first so that GetDirectoryName steps up a
        /// level instead of returning the same folder.
        /// </summary>
        public static string RepositoryRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "ElriFen.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        public string Get(string path)
        {
            return Send((HttpWebRequest)WebRequest.Create(Url + path));
        }

        /// <summary>
        /// prepare runs before the body is written, because headers and settings such as
        /// AllowAutoRedirect must be set before GetRequestStream starts the request.
        /// </summary>
        public string Post(string path, string contentType, string body, Action<HttpWebRequest> prepare)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url + path);
            request.Method = "POST";
            request.ContentType = contentType;
            prepare(request);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            return Send(request);
        }

        static string Send(HttpWebRequest request)
        {
            // 120000 ms, two minutes.
            request.Timeout = 120000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // Non-success statuses arrive as a WebException; its response is kept so the
                // assertion below reports the status and the body. Only failures with no HTTP
                // reply are rethrown.
                response = ex.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string body = reader.ReadToEnd();
                // A reply counts as a redirect only when the caller turned auto-redirect off and
                // the status is 3xx, e.g. 302 / 100 = 3. With auto-redirect on, anything but 200
                // fails.
                bool redirect = !request.AllowAutoRedirect && (int)response.StatusCode / 100 == 3;
                Assert.True(response.StatusCode == HttpStatusCode.OK || redirect, (int)response.StatusCode + " " + request.RequestUri + "\n" + body);
                if (redirect)
                    return response.Headers["Location"];
                return body;
            }
        }

        public void Dispose()
        {
            if (!host.HasExited)
                host.Kill();
            // Waiting for exit lets the host release the farm file before the folder is deleted.
            host.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}
