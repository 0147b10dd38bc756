// List Transfer (007) in a browser, on the shipped farm (sites/farm.xml) through the host: the copy dialog's script
// draws the site tree from the context the page writes and adds the field the manual column mapping is posted in.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ElriFen.Tests
{
    public class ListTransferBrowserTests : IDisposable
    {
        const string ProjectsId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0000a1";

        readonly RunningHost host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
            .Replace("http://127.0.0.1:8080", url.TrimEnd('/')).Replace("localhost:8080", new Uri(url).Authority));

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void CopyDialogDrawsTheSiteTreeOfItsContext()
        {
            string dom = BrowserView("_layouts/15/ElriFen.ListTransfer/CopyItem.aspx?List=" + ProjectsId + "&ids=1|2&op=copy");
            int holder = dom.IndexOf("_TreeHolder\"", StringComparison.Ordinal);
            string tree = dom.Substring(holder, dom.IndexOf("_SelectTarget_Url\"", holder, StringComparison.Ordinal) - holder);
            // The root web, its sub-site (opened later from the handler) and the root web's custom lists.
            Assert.Contains(">+</span><img src=\"/_layouts/15/images/SharePointFoundation16.png\"", tree);
            foreach (string node in new[] { "ElriFen", "Team", "Projects", "Tasks" })
                Assert.Contains("> " + node + "</a>", tree);
            Assert.DoesNotContain("> Shared Documents</a>", tree);
            Assert.Contains("name=\"columnmappingresult\"", dom);
        }

        // The page as a browser shows it once its scripts have run.
        string BrowserView(string path)
        {
            string profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run " +
                "--disable-background-networking --disable-component-update --disable-sync --user-data-dir=" + profile +
                " --virtual-time-budget=10000 --dump-dom " + host.Url + path)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            try
            {
                using (var browser = Process.Start(start))
                {
                    browser.BeginErrorReadLine();
                    string dom = browser.StandardOutput.ReadToEnd();
                    browser.WaitForExit();
                    return dom;
                }
            }
            finally
            {
                Directory.Delete(profile, true);
            }
        }
    }
}
