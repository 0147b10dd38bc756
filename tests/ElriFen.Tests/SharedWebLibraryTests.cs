/*
 * Calls the shared web and common helpers directly, with no host. Each test builds its input,
 * calls one helper and compares the exact text returned: query strings appended to redirect and
 * script URLs, the JSON a progress control sends back from a client callback, and settings
 * serialized to XML and read back. The helpers keep no state between calls, so the tests run in
 * any order.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using ElriFen.Common.Extensions;
using ElriFen.ListManagement.Core.Status;
using ElriFen.Web;
using ElriFen.Web.UI.WebControls;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>The shared ElriFen.Web and ElriFen.Common classes that the products' pages call: redirect and script
    /// URLs, the progress bar's callback, the XML text of settings in a given encoding.</summary>
    public class SharedWebLibraryTests
    {
        [Fact]
        public void RedirectUrlsCarryTheEncodedParameters()
        {
            // The values hold braces, a space, slashes, '?', '&' and '=', so every kind of
            // character that needs escaping is covered.
            var parameters = new Dictionary<string, string> { { "List", "{6F1A}" }, { "Source", "/sites/a b/AllItems.aspx?x=1&y=2" } };

            // Escapes are expected in lowercase hex (%7b, %2f) and a space as '+'. A base ending
            // in '?' gets the pairs joined straight on.
            Assert.Equal("PermissionBatchApplyForm.aspx?List=%7b6F1A%7d&Source=%2fsites%2fa+b%2fAllItems.aspx%3fx%3d1%26y%3d2",
                UrlUtility.AppendParameters("PermissionBatchApplyForm.aspx?", parameters));
            // A base that already has a query gets '&' before the new pair.
            Assert.Equal("/_layouts/15/p.aspx?ID=3&List=%7b6F1A%7d",
                UrlUtility.AppendParameters("/_layouts/15/p.aspx?ID=3", new Dictionary<string, string> { { "List", "{6F1A}" } }));
            // MakeUrl adds the '?' itself.
            Assert.Equal("Form.aspx?PartId=7", UrlUtility.MakeUrl("Form.aspx", new Dictionary<string, string> { { "PartId", "7" } }));

            Assembly withFileVersion = typeof(Assert).Assembly;
            // The expected suffix is read from this assembly's file-version attribute.
            string fileVersion = withFileVersion.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            Assert.Equal("/_layouts/15/ElriFen/a.js?v=" + fileVersion, UrlUtility.MakeSuffixedJavascriptUrl("/_layouts/15/ElriFen/a.js", withFileVersion));
            Assembly product = typeof(UrlUtility).Assembly;
            // For this assembly the expected suffix is the assembly version from GetName. An
            // existing query gets "&v=" rather than "?v=".
            Assert.Equal("/_layouts/15/ElriFen/b.js?x=1&v=" + product.GetName().Version, UrlUtility.MakeSuffixedJavascriptUrl("/_layouts/15/ElriFen/b.js?x=1", product));
        }

        [Fact]
        public void ProgressCallbackAnswersWithTheHandlersPercent()
        {
            var progress = new ProgressControl();
            string asked = null;
            // The handler records the argument it receives and answers with 140 percent.
            progress.OnCallback += (sender, e) => { asked = e.Argument; return new ProgressInfo { Percent = 140 }; };

            ((System.Web.UI.ICallbackEventHandler)progress).RaiseCallbackEvent("poll");
            string answer = progress.GetCallbackResult();

            Assert.Equal("poll", asked);
            // The 140 from the handler is expected to come back capped at 100. A control with no
            // handler answers 0.
            Assert.Equal("{\"Percent\":100}", answer);
            Assert.Equal("{\"Percent\":0}", new ProgressControl().GetCallbackResult());
        }

        [Fact]
        public void SettingsXmlNamesTheEncodingItIsSavedIn()
        {
            // "ü" and "ß" check that non-ASCII text survives the round trip.
            var result = new ResultMetaData { Succeed = true, Message = "Grüße" };

            string xml = ElriFen.Common.Xml.XmlSerializerT<ResultMetaData>.Serialize(result, Encoding.UTF8);

            // Serialized with UTF-8, the XML declaration has to name utf-8.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml);
            ResultMetaData copy = ElriFen.Common.Xml.XmlSerializerT<ResultMetaData>.Deserialize(xml);
            Assert.True(copy.Succeed);
            Assert.Equal("Grüße", copy.Message);
            // The overload with no encoding is expected to declare utf-16.
            Assert.Contains("utf-16", ElriFen.Common.Xml.XmlSerializerT<ResultMetaData>.Serialize(result));

            Assert.Equal("/_admin/ElriFen/License.aspx?FeatureId=1", "{0}?{1}={2}".FormatWith("/_admin/ElriFen/License.aspx", "FeatureId", 1));
            // The match is expected to ignore case: "_LAYOUTS" contains "/_layouts/".
            Assert.True("http://x/_LAYOUTS/Outlook".Contains("/_layouts/", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
