/*
 * Renders a markup string to a bitmap through a headless Chromium process that is started on the
 * first page load. The DocumentText setter writes the markup to a temporary file and navigates
 * there. ReadyState and the element wrappers run JavaScript on the live page through Evaluate, and
 * Size and DrawToBitmap send DevTools commands directly. Every command goes through Call over one
 * WebSocket, blocking until its reply comes back. Dispose ends the process and removes the
 * temporary folder, which holds both the page file and the Chromium profile.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElriFen.Calendar
{
    /// <summary>
    /// The browser the PDF export renders the calendar in, off screen. WinForms' WebBrowser has no engine under Mono,
    /// so the page goes to a headless Chromium (`chromium` on the path), driven over its DevTools protocol: the
    /// document's state and attributes are read from the live page, and the drawing is Chromium's screenshot.
    /// </summary>
    internal sealed class WebBrowserEx : IDisposable
    {
        /// <summary>
        /// This folder is unique to the instance. It holds document.html and the Chromium profile,
        /// and Dispose deletes it with everything inside.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "webbrowser-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stays null until Start runs. A null socket is how DocumentText knows Chromium has not
        /// been started yet.
        /// </summary>
        private Process chromium;
        private ClientWebSocket socket;
        /// <summary>
        /// Counts the commands sent so far, so that each one gets a new id and Call can pick out
        /// its own reply.
        /// </summary>
        private int lastId;
        /// <summary>
        /// Replaced by a new wrapper on every load. It holds no page state; each query goes to
        /// whatever page is currently loaded.
        /// </summary>
        private BrowserDocument document;

        public bool ScrollBarsEnabled { get; set; }

        public bool ScriptErrorsSuppressed { get; set; }

        /// <summary>Loads the markup as a page of its own (a file, as the markup has no server behind it).</summary>
        public string DocumentText
        {
            set
            {
                // Start runs only here. DocumentText must therefore be set before Size or
                // DrawToBitmap is used, since those send over the socket without starting
                // anything.
                if (socket == null)
                    Start();
                string page = Path.Combine(folder, "document.html");
                File.WriteAllText(page, value, Encoding.UTF8);
                // Navigation is asynchronous in the page, so the load can still be going on when
                // Call returns; ReadyState reports the progress read from the page itself.
                Call("Page.navigate", new JObject { ["url"] = new Uri(page).AbsoluteUri });
                document = new BrowserDocument(this);
            }
        }

        public BrowserDocument Document
        {
            get { return document; }
        }

        public WebBrowserReadyState ReadyState
        {
            get
            {
                // Before any load this returns Uninitialized without starting Chromium or sending
                // a command.
                if (document == null)
                    return WebBrowserReadyState.Uninitialized;
                // Any value other than the two matched here, including null, is reported as
                // Loading.
                switch (Evaluate("document.readyState"))
                {
                    case "complete": return WebBrowserReadyState.Complete;
                    case "interactive": return WebBrowserReadyState.Interactive;
                    default: return WebBrowserReadyState.Loading;
                }
            }
        }

        public Size Size
        {
            set
            {
                // Sets the viewport to the given pixel size at scale factor 1, so one CSS pixel
                // equals one bitmap pixel in the screenshot.
                Call("Emulation.setDeviceMetricsOverride", new JObject
                {
                    ["width"] = value.Width, ["height"] = value.Height, ["deviceScaleFactor"] = 1, ["mobile"] = false
                });
            }
        }

        public void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            // The clip always starts at the page origin and takes only the target's width and
            // height; captureBeyondViewport lets it reach past the viewport. For example,
            // targetBounds (10, 20, 800, 600) captures page area 0,0–800,600 and draws it at 10,20
            // in the bitmap.
            JObject shot = Call("Page.captureScreenshot", new JObject
            {
                ["format"] = "png",
                ["captureBeyondViewport"] = true,
                ["clip"] = new JObject { ["x"] = 0, ["y"] = 0, ["width"] = targetBounds.Width, ["height"] = targetBounds.Height, ["scale"] = 1 }
            });
            // The reply's data is the PNG encoded as base64. It is decoded into memory, and the
            // image and graphics objects are disposed after drawing.
            using (var png = new MemoryStream(Convert.FromBase64String((string)shot["data"])))
            using (Image image = Image.FromStream(png))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(image, targetBounds.X, targetBounds.Y, targetBounds.Width, targetBounds.Height);
            }
        }

        private void Start()
        {
            Directory.CreateDirectory(folder);
            // remote-debugging-port=0 lets Chromium choose a free port, which it later reports in
            // a file. The user-data-dir argument is quoted so that a temp path containing spaces
            // stays a single argument.
            var start = new ProcessStartInfo("chromium", string.Join(" ",
                "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking",
                "--disable-component-update", "--disable-sync", "--hide-scrollbars", "--allow-file-access-from-files",
                "--remote-debugging-port=0", "\"--user-data-dir=" + Path.Combine(folder, "profile") + "\"", "about:blank"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            chromium = Process.Start(start);
            // Both output streams are redirected and read continuously with handlers that do
            // nothing, so the child process is never stalled by a full pipe.
            chromium.OutputDataReceived += (s, e) => { };
            chromium.ErrorDataReceived += (s, e) => { };
            chromium.BeginOutputReadLine();
            chromium.BeginErrorReadLine();

            // Chromium writes the port it listens on into its profile folder once it is up.
            string portFile = Path.Combine(folder, "profile", "DevToolsActivePort");
            string port = null;
            // Polls up to 300 times with 100 ms sleeps, about 30 seconds in total, and stops early
            // if Chromium exits. The port is the file's first line; a missing or empty file counts
            // as not ready yet.
            for (int wait = 0; wait < 300 && port == null && !chromium.HasExited; wait++)
            {
                if (File.Exists(portFile))
                    port = File.ReadAllLines(portFile).FirstOrDefault();
                if (string.IsNullOrEmpty(port))
                {
                    port = null;
                    Thread.Sleep(100);
                }
            }
            // A null port here means the wait ran out or the process exited before writing the
            // file.
            if (port == null)
                throw new InvalidOperationException("Chromium did not start.");

            string pages;
            using (var client = new WebClient())
                pages = client.DownloadString("http://127.0.0.1:" + port + "/json/list");
            string pageSocket = (string)JArray.Parse(pages).First(p => (string)p["type"] == "page")["webSocketDebuggerUrl"];
            socket = new ClientWebSocket();
            // Blocks until connected, as all socket traffic in this class is synchronous.
            socket.ConnectAsync(new Uri(pageSocket), CancellationToken.None).Wait();
        }

        /// <summary>Sends one DevTools command and returns its result (events that come before it are passed over).</summary>
        private JObject Call(string method, JObject parameters)
        {
            // Ids start at 1 and increase by one per command within this instance.
            int id = ++lastId;
            string command = new JObject { ["id"] = id, ["method"] = method, ["params"] = parameters }.ToString(Formatting.None);
            socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(command)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            // Large replies such as screenshots arrive in several frames. Each frame is read into
            // this 64 KB buffer and appended to message until EndOfMessage.
            var buffer = new byte[65536];
            while (true)
            {
                var message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    message.Write(buffer, 0, received.Count);
                }
                while (!received.EndOfMessage);
                JObject reply = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
                // Events carry no id, so the cast gives null and they are skipped, as are replies
                // to any other id.
                if ((int?)reply["id"] != id)
                    continue;
                // A protocol error becomes an exception that names the method, so no half result
                // is returned.
                if (reply["error"] != null)
                    throw new InvalidOperationException(method + ": " + reply["error"]["message"]);
                return (JObject)reply["result"];
            }
        }

        private string Evaluate(string expression)
        {
            // returnByValue puts the value in the reply itself. Callers wrap their expressions in
            // String(...) so the value comes back as a string.
            JObject result = Call("Runtime.evaluate", new JObject { ["expression"] = expression, ["returnByValue"] = true });
            JToken value = result["result"]["value"];
            // An undefined or null JavaScript result gives C# null.
            return value == null || value.Type == JTokenType.Null ? null : (string)value;
        }

        public void Dispose()
        {
            // The process is killed and waited for before the folder is deleted, so that its
            // profile files are released first. An IOException during the delete is ignored,
            // leaving the folder in place.
            if (socket != null)
                socket.Dispose();
            if (chromium != null)
            {
                if (!chromium.HasExited)
                    chromium.Kill();
                chromium.WaitForExit();
                chromium.Dispose();
            }
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>The loaded page: its elements by id, and its body.</summary>
        internal sealed class BrowserDocument
        {
            private readonly WebBrowserEx browser;

            internal BrowserDocument(WebBrowserEx browser)
            {
                this.browser = browser;
            }

            public BrowserElement GetElementById(string id)
            {
                // The id is serialized as a JSON string, which is also a valid JavaScript string
                // literal. For example, ab"c becomes "ab\"c", so quotes in the id cannot break the
                // script.
                string script = "document.getElementById(" + JsonConvert.SerializeObject(id) + ")";
                // Returns null when no element matches. Otherwise the wrapper keeps the lookup
                // expression, which is evaluated again on every later query.
                return browser.Evaluate("String(" + script + " !== null)") == "true" ? new BrowserElement(browser, script) : null;
            }

            public BrowserElement Body
            {
                // Always returns a wrapper, even before the body exists; GetAttribute then gives
                // an empty string.
                get { return new BrowserElement(browser, "document.body"); }
            }
        }

        /// <summary>
        /// One element. As in the WinForms browser, GetAttribute gives the attribute or else the element's property of
        /// that name (scrollWidth, scrollHeight), and an empty string when it has neither.
        /// </summary>
        internal sealed class BrowserElement
        {
            private readonly WebBrowserEx browser;
            /// <summary>
            /// A JavaScript expression for the element, evaluated afresh on each call rather than
            /// held as a handle.
            /// </summary>
            private readonly string script;

            internal BrowserElement(WebBrowserEx browser, string script)
            {
                this.browser = browser;
                this.script = script;
            }

            public string GetAttribute(string name)
            {
                string quoted = JsonConvert.SerializeObject(name);
                // For example, GetAttribute("scrollHeight") on the body finds no attribute, reads
                // the property 1234 and returns "1234". A missing element, or a property that is
                // undefined or null, gives "". A null from Evaluate also becomes "".
                return browser.Evaluate("(function (e) { if (e === null) return ''; var v = e.getAttribute(" + quoted + "); " +
                    "if (v === null && e[" + quoted + "] !== undefined && e[" + quoted + "] !== null) v = String(e[" + quoted + "]); " +
                    "return v === null ? '' : v; })(" + script + ")") ?? string.Empty;
            }
        }
    }
}
