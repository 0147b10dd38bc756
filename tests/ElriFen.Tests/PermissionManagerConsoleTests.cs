using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager console (Main.aspx and its Scripts/PermissionManager.js) in headless Chromium, driven over
    /// its DevTools protocol as a user clicks: sign in, open the scope tree down to a list, view its permissions.
    /// </summary>
    public class PermissionManagerConsoleTests : IClassFixture<PermissionManagerSiteServedTests.Site>
    {
        private readonly PermissionManagerSiteServedTests.Site site;

        public PermissionManagerConsoleTests(PermissionManagerSiteServedTests.Site site)
        {
            this.site = site;
        }

        [Fact]
        public void PickingAListInTheScopeTreeShowsItsPermissions()
        {
            using (var browser = new Browser())
            {
                browser.Call("Page.navigate", new Dictionary<string, object> { { "url", site.Host.Url + "Default.aspx" } });
                browser.Evaluate(Script("await wait(() => document.querySelector('[id$=SignInButton]'));" +
                    "document.querySelector('[id$=UserNameTextBox]').value = 'ELRIFEN\\\\administrator';" +
                    "document.querySelector('[id$=PasswordTextBox]').value = 'pw';" +
                    "document.querySelector('[id$=SignInButton]').click(); return 1;"));
                for (int i = 0; i < 100 && !browser.Evaluate("location.pathname").EndsWith("/Main.aspx"); i++)
                {
                    Thread.Sleep(200);
                }
                string permissions = browser.Evaluate(Script(
                    "await wait(() => window.pm && document.querySelector('.pmTreeLabel'));" +
                    "const label = t => Array.prototype.find.call(document.querySelectorAll('.pmTreeLabel'), a => a.textContent === t);" +
                    "for (const node of [pm.res.Navigation_ManagePermission, 'SharePoint - 8080', 'ElriFen']) { (await wait(() => label(node))).previousSibling.click(); }" +
                    "(await wait(() => label('Tasks'))).click();" +
                    "await wait(() => document.querySelector('#ScopeGrid tr'));" +
                    "document.querySelector('[id$=_ViewPermissionButton]').click();" +
                    "return (await wait(() => document.getElementById('ViewPermissionDialog'))).innerText;"));

                Assert.Contains("Tasks", permissions);
                Assert.Contains("ElriFen Owners\tSharePoint Group\tFull Control", permissions);
                Assert.Contains("ElriFen Visitors\tSharePoint Group\tRead", permissions);
            }
        }

        // An async function of the page that can wait (up to 20 s) for what the page's requests bring.
        private static string Script(string body)
        {
            return "(async () => { const wait = async f => { for (let i = 0; i < 200; i++) { const v = f(); if (v) return v; " +
                "await new Promise(r => setTimeout(r, 100)); } throw new Error('timed out: ' + f); };" + body + "})()";
        }

        /// <summary>Headless Chromium with a fresh profile, and its first page's DevTools connection.</summary>
        private sealed class Browser : IDisposable
        {
            private readonly string profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid().ToString("N"));
            private readonly Process process;
            private readonly ClientWebSocket socket = new ClientWebSocket();
            private readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            private int id;

            public Browser()
            {
                process = Process.Start(new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --no-first-run " +
                    "--remote-debugging-port=0 --user-data-dir=" + profile + " about:blank") { UseShellExecute = false, RedirectStandardError = true });
                process.BeginErrorReadLine();
                string portFile = Path.Combine(profile, "DevToolsActivePort");
                for (int i = 0; i < 100 && !File.Exists(portFile); i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(200);
                string port = File.ReadAllLines(portFile)[0];
                string pages = new WebClient().DownloadString("http://127.0.0.1:" + port + "/json/list");
                var page = ((object[])json.DeserializeObject(pages))[0] as Dictionary<string, object>;
                socket.ConnectAsync(new Uri((string)page["webSocketDebuggerUrl"]), CancellationToken.None).Wait();
            }

            public Dictionary<string, object> Call(string method, Dictionary<string, object> parameters)
            {
                int call = ++id;
                byte[] message = Encoding.UTF8.GetBytes(json.Serialize(new Dictionary<string, object> { { "id", call }, { "method", method }, { "params", parameters } }));
                socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                while (true)
                {
                    var answer = json.DeserializeObject(Receive()) as Dictionary<string, object>;
                    if (answer.ContainsKey("id") && (int)answer["id"] == call)
                    {
                        return answer;
                    }
                }
            }

            /// <summary>The value of a script (a promise is awaited); an exception of the page fails the test.</summary>
            public string Evaluate(string expression)
            {
                var answer = Call("Runtime.evaluate", new Dictionary<string, object> { { "expression", expression }, { "awaitPromise", true }, { "returnByValue", true } });
                var result = (Dictionary<string, object>)answer["result"];
                Assert.False(result.ContainsKey("exceptionDetails"), json.Serialize(result));
                return Convert.ToString(((Dictionary<string, object>)result["result"])["value"]);
            }

            private string Receive()
            {
                var text = new StringBuilder();
                var buffer = new byte[65536];
                WebSocketReceiveResult received;
                do
                {
                    received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                }
                while (!received.EndOfMessage);
                return text.ToString();
            }

            public void Dispose()
            {
                Call("Browser.close", new Dictionary<string, object>());
                socket.Dispose();
                if (!process.WaitForExit(10000))
                {
                    process.Kill();
                    process.WaitForExit();
                }
                Directory.Delete(profile, true);
            }
        }
    }
}
