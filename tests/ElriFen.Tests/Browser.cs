// Headless Chromium driven over its DevTools protocol, to use a page that the host serves as a user does: Open goes
// to a URL, Run evaluates a script in the page (a click, a box ticked, a field typed in) and answers its value,
// WaitFor waits until an expression in the page is true; Click, Drag, Type and Press use the mouse and the keyboard, as a user does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace ElriFen.Tests
{
    public sealed class Browser : IDisposable
    {
        readonly string profile;
        readonly Process chromium;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        int next;
        object dragged;

        public Browser()
        {
            profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid().ToString("N"));
            chromium = Process.Start(new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run " +
                "--disable-background-networking --disable-component-update --disable-sync --remote-debugging-port=0 --user-data-dir=" + profile + " about:blank")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            chromium.BeginOutputReadLine();
            chromium.BeginErrorReadLine();
            // Chromium writes the port it listens on into the profile.
            string portFile = Path.Combine(profile, "DevToolsActivePort");
            for (int i = 0; i < 300 && !(File.Exists(portFile) && new FileInfo(portFile).Length > 0); i++)
                Thread.Sleep(100);
            string port = File.ReadAllLines(portFile)[0];
            var pages = (object[])json.DeserializeObject(new WebClient().DownloadString("http://127.0.0.1:" + port + "/json/list"));
            var page = pages.Cast<Dictionary<string, object>>().First(p => (string)p["type"] == "page");
            socket.ConnectAsync(new Uri((string)page["webSocketDebuggerUrl"]), CancellationToken.None).Wait();
        }

        public void Open(string url)
        {
            Run("window.browserLeaving = true");
            Send("Page.navigate", new Dictionary<string, object> { { "url", url } });
            WaitFor("!window.browserLeaving && document.readyState === 'complete'");
        }

        /// <summary>The value of the expression in the page (JSON's types); a script error fails the test.</summary>
        public object Run(string expression)
        {
            var reply = (Dictionary<string, object>)Send("Runtime.evaluate", new Dictionary<string, object> { { "expression", expression }, { "returnByValue", true } })["result"];
            Assert.False(reply.ContainsKey("exceptionDetails"), expression + "\n" + json.Serialize(reply));
            object value;
            ((Dictionary<string, object>)reply["result"]).TryGetValue("value", out value);
            return value;
        }

        /// <summary>Clicks with the mouse at the centre of the element the expression gives; fails where a user couldn't
        /// (no element, 0 x 0, covered by another); an element in a frame is clicked where it shows on the page.</summary>
        public void Click(string element)
        {
            object[] point = PointOf(element, "click");
            foreach (string type in new[] { "mouseMoved", "mousePressed", "mouseReleased" })
                Send("Input.dispatchMouseEvent", new Dictionary<string, object> { { "type", type }, { "x", point[0] }, { "y", point[1] }, { "button", "left" }, { "clickCount", 1 } });
        }

        /// <summary>Drags the source element with the mouse (HTML5 drag and drop) and drops it at the centre of the
        /// target; fails where a user couldn't reach either (as Click).</summary>
        public void Drag(string source, string target)
        {
            object[] from = PointOf(source, "drag"), to = PointOf(target, "drop on");
            dragged = null;
            Send("Input.setInterceptDrags", new Dictionary<string, object> { { "enabled", true } });
            Send("Input.dispatchMouseEvent", new Dictionary<string, object> { { "type", "mouseMoved" }, { "x", from[0] }, { "y", from[1] } });
            Send("Input.dispatchMouseEvent", new Dictionary<string, object> { { "type", "mousePressed" }, { "x", from[0] }, { "y", from[1] }, { "button", "left" }, { "clickCount", 1 } });
            Send("Input.dispatchMouseEvent", new Dictionary<string, object> { { "type", "mouseMoved" }, { "x", to[0] }, { "y", to[1] }, { "button", "left" } });
            // Chromium hands the drag that the page started (its dragstart's data) over as an event.
            for (int i = 0; i < 20 && dragged == null; i++)
                Run("0");
            Assert.True(dragged != null, "No drag started from " + source);
            foreach (string type in new[] { "dragEnter", "dragOver", "drop" })
                Send("Input.dispatchDragEvent", new Dictionary<string, object> { { "type", type }, { "x", to[0] }, { "y", to[1] }, { "data", dragged } });
            Send("Input.dispatchMouseEvent", new Dictionary<string, object> { { "type", "mouseReleased" }, { "x", to[0] }, { "y", to[1] }, { "button", "left" }, { "clickCount", 1 } });
            Send("Input.setInterceptDrags", new Dictionary<string, object> { { "enabled", false } });
        }

        object[] PointOf(string element, string job)
        {
            object answer = Run("(function(){var e=(" + element + ");if(!e)return 'no element';e.scrollIntoView({block:'center'});" +
                "var b=e.getBoundingClientRect();if(!b.width||!b.height)return 'not visible (0 x 0)';var x=b.left+b.width/2,y=b.top+b.height/2;" +
                "var h=e.ownerDocument.elementFromPoint(x,y);if(h!==e&&!e.contains(h))return 'covered by '+(h?h.tagName+'#'+h.id:'nothing');" +
                // An element of a dialog's frame: the frames' offsets on the page.
                "for(var f=e.ownerDocument.defaultView.frameElement;f;f=f.ownerDocument.defaultView.frameElement){var r=f.getBoundingClientRect();x+=r.left+f.clientLeft;y+=r.top+f.clientTop;}" +
                "return[x,y];})()");
            var point = answer as object[];
            Assert.True(point != null, "Can't " + job + " " + element + ": " + answer);
            return point;
        }

        /// <summary>Focuses the element the expression gives and types the text with the keyboard.</summary>
        public void Type(string element, string text)
        {
            Run("(" + element + ").focus()");
            Send("Input.insertText", new Dictionary<string, object> { { "text", text } });
        }

        /// <summary>Presses keys one after another where the focus is: a character (in an open drop-down list it goes
        /// to the option whose text starts so), ArrowLeft or Enter.</summary>
        public void Press(params string[] keys)
        {
            foreach (string key in keys)
            {
                int code = key == "ArrowLeft" ? 37 : key == "Enter" ? 13 : 0;
                var down = new Dictionary<string, object> { { "type", "keyDown" }, { "key", key }, { "code", key }, { "windowsVirtualKeyCode", code } };
                if (code != 37)
                    down["text"] = code == 13 ? "\r" : key;
                Send("Input.dispatchKeyEvent", down);
                Send("Input.dispatchKeyEvent", new Dictionary<string, object> { { "type", "keyUp" }, { "key", key }, { "code", key }, { "windowsVirtualKeyCode", code } });
            }
        }

        public void WaitFor(string condition)
        {
            for (int i = 0; i < 120; i++)
            {
                object value = null;
                try
                {
                    value = Run(condition);
                }
                catch (Exception)
                {
                    // The page is being replaced (or its frame not there yet).
                }
                if (true.Equals(value))
                    return;
                Thread.Sleep(250);
            }
            Assert.True(false, "Waited in vain for " + condition);
        }

        Dictionary<string, object> Send(string method, Dictionary<string, object> parameters)
        {
            int id = ++next;
            byte[] message = Encoding.UTF8.GetBytes(json.Serialize(new Dictionary<string, object> { { "id", id }, { "method", method }, { "params", parameters } }));
            socket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            while (true)
            {
                var text = new MemoryStream();
                var buffer = new byte[65536];
                WebSocketReceiveResult part;
                do
                {
                    part = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    text.Write(buffer, 0, part.Count);
                }
                while (!part.EndOfMessage);
                var reply = (Dictionary<string, object>)json.DeserializeObject(Encoding.UTF8.GetString(text.ToArray()));
                if (reply.ContainsKey("method") && (string)reply["method"] == "Input.dragIntercepted")
                    dragged = ((Dictionary<string, object>)reply["params"])["data"];
                if (reply.ContainsKey("id") && (int)reply["id"] == id)
                    return reply;
            }
        }

        public void Dispose()
        {
            socket.Dispose();
            if (!chromium.HasExited)
                chromium.Kill();
            chromium.WaitForExit();
            Directory.Delete(profile, true);
        }
    }
}
