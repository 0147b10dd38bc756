// Calendar Rollup (009) through the host, for a web part on the web's page Rollup.aspx: its settings page, an Exchange
// event saved on the edit page and shown on the view page, the print page, and the PDF export of the month, drawn by
// Chromium and opened back with PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElriFen.Calendar.Model;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ElriFen.Tests
{
    public class CalendarRollupHostTests : IDisposable
    {
        const string WebPartId = "g_rollup1";
        readonly string logs = Path.Combine(Path.GetTempPath(), "calendar-host-" + Guid.NewGuid().ToString("N"));
        SPListAccessorProfile team;
        SPListAccessorProfile holidays;
        ExchangeAccessorProfile mailbox;
        readonly string previousEwsStore = Environment.GetEnvironmentVariable("EWS_STORE");
        readonly RunningHost host;

        public CalendarRollupHostTests()
        {
            Directory.CreateDirectory(logs);
            // The host keeps the Exchange mailboxes where the test does.
            Environment.SetEnvironmentVariable("EWS_STORE", Path.Combine(logs, "ews"));
            host = new RunningHost(Farm);
        }

        public void Dispose()
        {
            host.Dispose();
            Environment.SetEnvironmentVariable("EWS_STORE", previousEwsStore);
            Directory.Delete(logs, true);
        }

        // The web part on the web's page Rollup.aspx, its profile the two calendar lists, each in a colour of its own;
        // the web's themed style folder (the stand-in's ThemedCssFolderUrl), with no styles in it.
        string Farm(string url)
        {
            team = CalendarRollupTests.ListSource("Team", "Lists/Team", url);
            team.Color = "#c00000";
            holidays = CalendarRollupTests.ListSource("Holidays", "Lists/Holidays", url);
            holidays.Color = "#00a000";
            foreach (SPListAccessorProfile source in new[] { team, holidays })
            {
                source.ByDefaultColor = false;
                source.TextColor = "#ffffff";
                source.BorderColor = source.Color;
            }
            mailbox = CalendarRollupTests.MailboxSource();
            var profile = new CalendarProfile { AccessorProfiles = new List<CalendarAccessorProfileBase> { team, holidays, mailbox } };
            string page = "<File Name=\"Rollup.aspx\" UniqueId=\"" + Guid.NewGuid() + "\">" +
                "<WebPart ID=\"" + WebPartId + "\" Type=\"ElriFen.Calendar.CalendarWebPart, ElriFen\">" +
                "<Property Name=\"Title\">Team rollup</Property>" +
                "<Property Name=\"ProfileInfo\">" + SecurityElement.Escape(ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Serialize(profile)) + "</Property>" +
                "</WebPart></File>";
            return CalendarRollupTests.Farm(url, logs, page);
        }

        byte[] Export(string accessors)
        {
            var request = (HttpWebRequest)WebRequest.Create(host.Url + "_layouts/15/ElriFen.Calendar/ExportPdf.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&webpartWidth=900&accessors=" + accessors);
            request.Timeout = 120000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    throw new Xunit.Sdk.XunitException(ex.Message + "\n" + reader.ReadToEnd());
            }
            using (response)
            using (var body = new MemoryStream())
            {
                Assert.Equal("application/pdf", response.ContentType);
                response.GetResponseStream().CopyTo(body);
                return body.ToArray();
            }
        }

        // The page's picture: its width in pixels and whether a colour (r, g, b) is among its pixels.
        static PdfDictionary Picture(PdfDocument document)
        {
            PdfDictionary objects = document.Pages[0].Elements.GetDictionary("/Resources").Elements.GetDictionary("/XObject");
            return objects.Elements.Values.Select(v => (PdfDictionary)((PdfReference)v).Value)
                .Single(x => x.Elements.GetName("/Subtype") == "/Image");
        }

        static bool HasColour(PdfDictionary picture, byte r, byte g, byte b)
        {
            Assert.Equal(8, picture.Elements.GetInteger("/BitsPerComponent"));
            byte[] pixels = picture.Stream.UnfilteredValue;
            for (int i = 0; i + 2 < pixels.Length; i += 3)
                if (pixels[i] == r && pixels[i + 1] == g && pixels[i + 2] == b)
                    return true;
            return false;
        }

        // The web part's profile as the farm file holds it now.
        CalendarProfile StoredProfile()
        {
            XElement webPart = XDocument.Load(host.FarmPath).Descendants("WebPart").Single(w => (string)w.Attribute("ID") == WebPartId);
            string info = webPart.Elements("Property").Single(p => (string)p.Attribute("Name") == "ProfileInfo").Value;
            return ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Deserialize(info);
        }

        [Fact]
        public void TheSettingsPageListsTheSourcesAndDeletesOneFromItsMenu()
        {
            string path = "_layouts/15/ElriFen.Calendar/MainSettingPage.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx";
            string page = host.Get(path);
            Assert.Contains("<span id=\"ctl00_PlaceHolderMain_WebPartNameLabel\">Team rollup</span>", page);
            // A row per source: its menu (the active one offers to deactivate, not to activate), its type and status.
            string teamRow = Regex.Match(page, "<td title=\"Team\">.*?</tr>", RegexOptions.Singleline).Value;
            Assert.Contains("Deactivate", teamRow);
            Assert.DoesNotContain(">Activate<", teamRow);
            Assert.Contains("<span>Calendar type sp list</span>", teamRow);
            Assert.Contains("status active", teamRow);
            Assert.Contains("<td title=\"Holidays\">", page);

            string delete = Regex.Match(teamRow, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;(2,[^&]+)&#39;\\)").Value;
            Assert.Contains("2," + team.ID, delete);
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            fields["__EVENTTARGET"] = "ctl00$PlaceHolderMain$CalendarAccessorSPGridView";
            fields["__EVENTARGUMENT"] = "2," + team.ID;
            host.Post(path, "application/x-www-form-urlencoded",
                string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))), request => request.AllowAutoRedirect = false);

            Assert.Equal(new[] { "Holidays", "Alice's mailbox" }, StoredProfile().AccessorProfiles.Select(a => a.Title).ToArray());
        }

        [Fact]
        public void ThePrintPageShowsTheMonthWithTheChosenSourcesEvents()
        {
            string page = host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + team.ID);
            // The month's grid, from the last days of January to the first of March, and the events it is to show.
            Assert.Contains("date=\"2027-01-31\"", page);
            Assert.Contains("date=\"2027-02-28\"", page);
            string events = WebUtility.HtmlDecode(Regex.Match(page, "class=\"defaultEvents\" data=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("\"Title\":\"Budget review\"", events);
            Assert.Contains("\"Title\":\"Weekly standup\"", events);
            Assert.DoesNotContain("Company holiday", events);
            Assert.Contains("SPB_RegisterCalendarView", page);
        }

        static Dictionary<string, string> HiddenFields(string page)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            return fields;
        }

        static string Form(Dictionary<string, string> fields)
        {
            return string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
        }

        [Fact]
        public void AnEventSavedOnTheExchangeEditPageIsInTheMailboxAndOnItsViewPage()
        {
            string source = "crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + mailbox.ID;
            string edit = "_layouts/15/ElriFen.Calendar/EditExchangeEventPage.aspx?" + source + "&IsDlg=1";
            Dictionary<string, string> fields = HiddenFields(host.Get(edit));
            const string main = "ctl00$PlaceHolderMain$";
            fields[main + "TitleTextBox"] = "Design review";
            fields[main + "LocationTextBox"] = "Lab";
            fields[main + "DescriptionTextArea"] = "Second round";
            fields[main + "StartDatePicker$StartDatePickerDate"] = "2027-02-24";
            fields[main + "StartDatePicker$StartDatePickerDateHours"] = "10";
            fields[main + "StartDatePicker$StartDatePickerDateMinutes"] = "0";
            fields[main + "EndDatePicker$EndDatePickerDate"] = "2027-02-24";
            fields[main + "EndDatePicker$EndDatePickerDateHours"] = "11";
            fields[main + "EndDatePicker$EndDatePickerDateMinutes"] = "30";
            fields[main + "SaveButton"] = "Save";
            host.Post(edit, "application/x-www-form-urlencoded", Form(fields), request => request.AllowAutoRedirect = false);

            // The mailbox's month, as the print page has it.
            string month = WebUtility.HtmlDecode(host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + mailbox.ID));
            Match saved = Regex.Match(month, "\"ID\":\"([^\"]+)\",\"Title\":\"Design review\",\"Location\":\"Lab\"");
            Assert.True(saved.Success, month);
            Assert.Contains("\"StartDate\":\"02/24/2027 10:00:00\",", month);
            Assert.Contains("\"EndDate\":\"02/24/2027 11:30:00\",", month);

            string view = host.Get("_layouts/15/ElriFen.Calendar/DispExchangeEventPage.aspx?" + source + "&ID=" + Uri.EscapeDataString(saved.Groups[1].Value) + "&IsDlg=1");
            Assert.Contains("Design review", view);
            Assert.Contains("Second round", view);
        }

        [Fact]
        public void TheMonthIsExportedAsAPdfWithTheEventsOfTheChosenSourcesInTheirColours()
        {
            using (PdfDocument both = PdfReader.Open(new MemoryStream(Export(team.ID + "," + holidays.ID)), PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, both.PageCount);
                Assert.Equal("Team rollup", both.Info.Title);
                Assert.Equal("Calendar Rollup", both.Info.Subject);
                PdfDictionary picture = Picture(both);
                // The picture is the 900-pixel calendar panel and a 10-pixel margin; the page is sized to it.
                Assert.Equal(910, picture.Elements.GetInteger("/Width"));
                Assert.Equal((910 + 25) * 0.75, both.Pages[0].Width.Point, 1);
                Assert.True(HasColour(picture, 0xc0, 0x00, 0x00), "no event of Team");
                Assert.True(HasColour(picture, 0x00, 0xa0, 0x00), "no event of Holidays");
            }

            using (PdfDocument teamOnly = PdfReader.Open(new MemoryStream(Export(team.ID.ToString())), PdfDocumentOpenMode.Import))
            {
                PdfDictionary picture = Picture(teamOnly);
                Assert.True(HasColour(picture, 0xc0, 0x00, 0x00), "no event of Team");
                Assert.False(HasColour(picture, 0x00, 0xa0, 0x00), "an event of Holidays, which was not chosen");
            }
        }
    }
}
