// Calendar Rollup (009) through the host, for a web part on the web's page Rollup.aspx: its settings page, an Exchange
// event saved on the edit page and shown on the view page, then edited there in a browser, the view pages' Edit, Delete
// and Edit series links, a monthly recurrence picked on the edit page, an external content type source saved, the print
// page, and the PDF export of the month, drawn by Chromium and opened back with PDFsharp.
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
    /// <summary>
    /// xUnit builds one instance per test, so every test gets a fresh farm, host and temporary
    /// folder, and nothing one test saves is seen by another.
    /// </summary>
    public class CalendarRollupHostTests : IDisposable
    {
        /// <summary>
        /// Used both as the web part's ID in the farm's page and as crollupId in every request.
        /// StoredProfile also finds the web part by it, so all of these have to agree.
        /// </summary>
        const string WebPartId = "g_rollup1";
        /// <summary>
        /// The folder receives the farm's logs and the Exchange and Google stores; Dispose deletes
        /// it recursively.
        /// </summary>
        readonly string logs = Path.Combine(Path.GetTempPath(), "calendar-host-" + Guid.NewGuid().ToString("N"));
        SPListAccessorProfile team;
        SPListAccessorProfile holidays;
        ExchangeAccessorProfile mailbox;
        /// <summary>
        /// Read when the fields are initialised, before the constructor overwrites the variable, so
        /// Dispose can put back the value the process had. The Google variable is cleared instead.
        /// </summary>
        readonly string previousEwsStore = Environment.GetEnvironmentVariable("EWS_STORE");
        readonly RunningHost host;

        public CalendarRollupHostTests()
        {
            // The folder must exist before the host is started, since the farm's logs and both
            // stores lie under it.
            Directory.CreateDirectory(logs);
            // The host keeps the Exchange mailboxes where the test does.
            Environment.SetEnvironmentVariable("EWS_STORE", Path.Combine(logs, "ews"));
            // Like the Exchange store, this one is set before the host starts.
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_STORE", Path.Combine(logs, "google"));
            host = new RunningHost(Farm);
        }

        public void Dispose()
        {
            // The host is disposed before the variables are reset and the folder is deleted.
            host.Dispose();
            Environment.SetEnvironmentVariable("EWS_STORE", previousEwsStore);
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_STORE", null);
            Directory.Delete(logs, true);
        }

        // The web part on the web's page Rollup.aspx, its profile the two calendar lists, each in a colour of its own;
        // the web's themed style folder (the stand-in's ThemedCssFolderUrl), with no styles in it.
        string Farm(string url)
        {
            // The two colours are distinct, and the PDF test searches the export for exactly these
            // values as pixels.
            team = CalendarRollupTests.ListSource("Team", "Lists/Team", url);
            team.Color = "#c00000";
            holidays = CalendarRollupTests.ListSource("Holidays", "Lists/Holidays", url);
            holidays.Color = "#00a000";
            // Both list sources get white text and a border equal to their colour, so fill and
            // border share one colour.
            foreach (SPListAccessorProfile source in new[] { team, holidays })
            {
                source.ByDefaultColor = false;
                source.TextColor = "#ffffff";
                source.BorderColor = source.Color;
            }
            mailbox = CalendarRollupTests.MailboxSource();
            // The source's edit page, as its settings page saves it (the view page's Edit link opens it).
            mailbox.EditItemUrl = url + "_layouts/15/ElriFen.Calendar/EditExchangeEventPage.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx";
            // The order Team, Holidays, mailbox is the order the settings test expects to remain,
            // minus Team, after it deletes Team.
            var profile = new CalendarProfile { AccessorProfiles = new List<CalendarAccessorProfileBase> { team, holidays, mailbox } };
            // The Title is what the settings page label shows and what the PDF's Info title must
            // equal.
            string page = "<File Name=\"Rollup.aspx\" UniqueId=\"" + Guid.NewGuid() + "\">" +
                "<WebPart ID=\"" + WebPartId + "\" Type=\"ElriFen.Calendar.CalendarWebPart, ElriFen\">" +
                "<Property Name=\"Title\">Team rollup</Property>" +
                "<Property Name=\"ProfileInfo\">" + SecurityElement.Escape(ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Serialize(profile)) + "</Property>" +
                "</WebPart></File>";
            // The Business Data Connectivity service with one external content type, the fleet's bookings.
            string fleet = "<Services><Service Id=\"" + Guid.NewGuid() + "\" Name=\"\" TypeName=\"Microsoft.SharePoint.BusinessData.SharedService.BdcService, Microsoft.SharePoint\" /></Services>" +
                "<BusinessData><LobSystem Name=\"Fleet\"><LobSystemInstance Name=\"FleetStore\" Store=\"bookings.xml\" />" +
                "<Entity Id=\"1\" Namespace=\"http://contoso/fleet\" Name=\"Booking\"><Method Name=\"ReadList\" Type=\"IdEnumerator\" />" +
                "<Field Name=\"BookingId\" TypeName=\"System.Int32\" Identifier=\"true\" /><Field Name=\"Vehicle\" TypeName=\"System.String\" />" +
                "<Field Name=\"From\" TypeName=\"System.DateTime\" /><Field Name=\"To\" TypeName=\"System.DateTime\" /></Entity></LobSystem></BusinessData>";
            // Adds two more users to the farm built by the shared helper. SaveEvent's user
            // argument and the permission settings refer to them by login. String.Replace changes
            // every closing Users tag in the farm.
            return CalendarRollupTests.Farm(url, logs, page, fleet).Replace("</Users>",
                "<User ID=\"2\" LoginName=\"ELRIFEN\\alice\" Name=\"alice\" /><User ID=\"3\" LoginName=\"ELRIFEN\\bob\" Name=\"bob\" /></Users>");
        }

        /// <summary>
        /// The accessors argument is a comma-separated list of source IDs. The width of 900 is what
        /// produces the 910-pixel picture the PDF test asserts.
        /// </summary>
        byte[] Export(string accessors)
        {
            var request = (HttpWebRequest)WebRequest.Create(host.Url + "_layouts/15/ElriFen.Calendar/ExportPdf.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&webpartWidth=900&accessors=" + accessors);
            request.Timeout = 120000;
            HttpWebResponse response;
            // For an HTTP error that has a body, the server's reply text is put into the failure
            // message. Errors without a response, such as a timeout, propagate as they are.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    throw new Xunit.Sdk.XunitException(ex.Message + "\n" + reader.ReadToEnd());
            }
            // Disposing the response in a using block releases it even when the content-type
            // assertion fails.
            using (response)
            using (var body = new MemoryStream())
            {
                // Exact equality: a content type with a charset suffix would not pass.
                Assert.Equal("application/pdf", response.ContentType);
                response.GetResponseStream().CopyTo(body);
                return body.ToArray();
            }
        }

        // The page's picture: its width in pixels and whether a colour (r, g, b) is among its pixels.
        static PdfDictionary Picture(PdfDocument document)
        {
            // Reads the first page's XObjects, each assumed to be an indirect reference. Single
            // requires exactly one image among them, so zero or two images throw.
            PdfDictionary objects = document.Pages[0].Elements.GetDictionary("/Resources").Elements.GetDictionary("/XObject");
            return objects.Elements.Values.Select(v => (PdfDictionary)((PdfReference)v).Value)
                .Single(x => x.Elements.GetName("/Subtype") == "/Image");
        }

        /// <summary>
        /// Compares exact byte triples, so at least one pixel must carry the colour unblended.
        /// </summary>
        static bool HasColour(PdfDictionary picture, byte r, byte g, byte b)
        {
            // The eight-bit check together with a three-byte step assumes packed RGB pixels with
            // no alpha.
            Assert.Equal(8, picture.Elements.GetInteger("/BitsPerComponent"));
            // UnfilteredValue gives the stream's bytes after its filters, such as Flate, have been
            // decoded, so the raw samples are compared.
            byte[] pixels = picture.Stream.UnfilteredValue;
            // The bound stops before a trailing partial pixel. For six bytes, i takes the values 0
            // and 3.
            for (int i = 0; i + 2 < pixels.Length; i += 3)
                if (pixels[i] == r && pixels[i + 1] == g && pixels[i + 2] == b)
                    return true;
            return false;
        }

        // The web part's profile as the farm file holds it now.
        CalendarProfile StoredProfile()
        {
            // Reads the farm file from disk, so the assertions see what the host saved rather than
            // the test's in-memory profile objects.
            XElement webPart = XDocument.Load(host.FarmPath).Descendants("WebPart").Single(w => (string)w.Attribute("ID") == WebPartId);
            string info = webPart.Elements("Property").Single(p => (string)p.Attribute("Name") == "ProfileInfo").Value;
            return ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Deserialize(info);
        }

        [Fact]
        public void TheSettingsPageListsTheSourcesAndDeletesOneFromItsMenu()
        {
            string path = "_layouts/15/ElriFen.Calendar/MainSettingPage.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx";
            string page = host.Get(path);
            // The label shows the web part's Title property from the farm.
            Assert.Contains("<span id=\"ctl00_PlaceHolderMain_WebPartNameLabel\">Team rollup</span>", page);
            // A row per source: its menu (the active one offers to deactivate, not to activate), its type and status.
            string teamRow = Regex.Match(page, "<td title=\"Team\">.*?</tr>", RegexOptions.Singleline).Value;
            Assert.Contains("Deactivate", teamRow);
            Assert.DoesNotContain(">Activate<", teamRow);
            Assert.Contains("<span>Calendar type sp list</span>", teamRow);
            Assert.Contains("status active", teamRow);
            Assert.Contains("<td title=\"Holidays\">", page);

            // The delete item's postback call, HTML-encoded in the page. Its argument has to name
            // the Team source's ID.
            string delete = Regex.Match(teamRow, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;(2,[^&]+)&#39;\\)").Value;
            Assert.Contains("2," + team.ID, delete);
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Setting the event target and argument posts the form exactly as the menu's
            // __doPostBack call would.
            fields["__EVENTTARGET"] = "ctl00$PlaceHolderMain$CalendarAccessorSPGridView";
            fields["__EVENTARGUMENT"] = "2," + team.ID;
            // Redirects are not followed; the test only needs the post to have reached the server
            // before it reads the stored profile.
            host.Post(path, "application/x-www-form-urlencoded",
                string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))), request => request.AllowAutoRedirect = false);

            // The remaining sources keep their earlier order, and Team is gone from the saved
            // profile.
            Assert.Equal(new[] { "Holidays", "Alice's mailbox" }, StoredProfile().AccessorProfiles.Select(a => a.Title).ToArray());
        }

        [Fact]
        public void ThePrintPageShowsTheMonthWithTheChosenSourcesEvents()
        {
            // Only the Team source is chosen, which is why the Holidays event must be missing
            // below.
            string page = host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + team.ID);
            // The month's grid, from the last days of January to the first of March, and the events it is to show.
            Assert.Contains("date=\"2027-01-31\"", page);
            Assert.Contains("date=\"2027-02-28\"", page);
            // The events the page's script will draw, read from the data attribute and
            // HTML-decoded.
            string events = WebUtility.HtmlDecode(Regex.Match(page, "class=\"defaultEvents\" data=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("\"Title\":\"Budget review\"", events);
            Assert.Contains("\"Title\":\"Weekly standup\"", events);
            Assert.DoesNotContain("Company holiday", events);
            // The page registers its calendar view script, which is what draws the grid in a
            // browser.
            Assert.Contains("SPB_RegisterCalendarView", page);
        }

        /// <summary>
        /// The pattern expects the attribute order type, name, id, value, so inputs written
        /// differently are skipped. A repeated name keeps its last value, and values are
        /// HTML-decoded so they can be posted back.
        /// </summary>
        internal static Dictionary<string, string> HiddenFields(string page)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            return fields;
        }

        internal static string Form(Dictionary<string, string> fields)
        {
            // WebUtility.UrlEncode: Mono's Uri.EscapeDataString refuses a field (the view state) of 32K characters or more.
            return string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
        }

        [Fact]
        public void AnEventSavedOnTheExchangeEditPageIsInTheMailboxAndOnItsViewPage()
        {
            // The query that identifies the web part, its page and the mailbox source. It is
            // shared by the edit page and the view page.
            string source = "crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + mailbox.ID;
            string edit = "_layouts/15/ElriFen.Calendar/EditExchangeEventPage.aspx?" + source + "&IsDlg=1";
            // A GET comes first so that the post carries the page's own hidden fields, such as its
            // view state, back.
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
            // The ID, Title and Location keys must be next to one another in this order in the
            // event JSON.
            Match saved = Regex.Match(month, "\"ID\":\"([^\"]+)\",\"Title\":\"Design review\",\"Location\":\"Lab\"");
            // On failure, the whole decoded month becomes the assertion message.
            Assert.True(saved.Success, month);
            // The print page writes times as MM/dd/yyyy HH:mm:ss. The trailing comma pins the
            // entire value.
            Assert.Contains("\"StartDate\":\"02/24/2027 10:00:00\",", month);
            Assert.Contains("\"EndDate\":\"02/24/2027 11:30:00\",", month);

            // The ID is taken raw from the page, so it is escaped before going into the query.
            string view = host.Get("_layouts/15/ElriFen.Calendar/DispExchangeEventPage.aspx?" + source + "&ID=" + Uri.EscapeDataString(saved.Groups[1].Value) + "&IsDlg=1");
            Assert.Contains("Design review", view);
            Assert.Contains("Second round", view);
        }

        [Fact]
        public void AnExchangeEventIsChangedByTheEditPagesSaveAndItsCancelLeavesThePage()
        {
            SaveEvent("EditExchangeEventPage.aspx", mailbox.ID, "Design review", "2027-02-24", null);
            const string print = "_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=";
            // The saved event's ID, read from the print page the same way PrintedIds reads it.
            string id = Regex.Match(WebUtility.HtmlDecode(host.Get(print + mailbox.ID)), "\"ID\":\"([^\"]+)\",\"Title\":\"Design review\"").Groups[1].Value;
            string edit = host.Url + "_layouts/15/ElriFen.Calendar/EditExchangeEventPage.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + mailbox.ID + "&ID=" + id;
            using (var browser = new Browser())
            {
                browser.Open(edit);
                browser.Type("document.getElementById('ctl00_PlaceHolderMain_LocationTextBox')", "Lab");
                browser.Click(Labelled("Save"));
                // Save returns the browser to the rollup page, which the test waits for before it
                // reopens the editor.
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
                // Cancel leaves the page for the rollup, as the view page's Close does, and keeps what was typed unsaved.
                browser.Open(edit);
                browser.Type("document.getElementById('ctl00_PlaceHolderMain_LocationTextBox')", "Hall");
                browser.Click(Labelled("Cancel"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
            }
            // The Location is still the first value typed, so the second one, which was followed
            // by Cancel, was never saved.
            Assert.Contains("\"ID\":\"" + id + "\",\"Title\":\"Design review\",\"Location\":\"Lab\"", WebUtility.HtmlDecode(host.Get(print + mailbox.ID)));
        }

        // A link or button as a user finds it: by its label.
        static string Labelled(string label)
        {
            // Inputs have an empty textContent and fall back to their value; anchors match on
            // their text. find yields undefined when nothing carries the label.
            return "Array.prototype.find.call(document.querySelectorAll('a, input'), function (e) { return (e.textContent || e.value) === '" + label + "'; })";
        }

        // An event page (view or edit) of a source's event.
        string EventPage(string page, Guid source, string id)
        {
            // The event ID is escaped because it comes straight from the print page.
            return host.Url + "_layouts/15/ElriFen.Calendar/" + page + "?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + source + "&ID=" + Uri.EscapeDataString(id);
        }

        // On an event's view page the Edit link opens the event on its edit page, and Delete asks first: Cancel there keeps
        // the event, OK deletes it (the browser here can't press a dialog's buttons, so the page's confirm answers so).
        void EditAndDeleteOnTheViewPage(string viewPage, string editPage, Guid source, string title)
        {
            // The view page of the first event with that title.
            string view = EventPage(viewPage, source, PrintedIds(source, title)[0]);
            using (var browser = new Browser())
            {
                browser.Open(view);
                browser.Click(Labelled("Edit"));
                // The wait also requires the title box to be filled, which shows that the edit
                // page loaded this event rather than an empty form.
                browser.WaitFor("location.pathname.indexOf('/" + editPage + "') > 0 && document.getElementById('ctl00_PlaceHolderMain_TitleTextBox').value === '" + title + "'");
                browser.Open(view);
                // The stub records the question on window and answers Cancel, so the test can wait
                // for the prompt and see that nothing was deleted.
                browser.Run("window.confirm = function (text) { window.asked = text; return false; }");
                browser.Click(Labelled("Delete"));
                browser.WaitFor("!!window.asked");
                // One event with the title is still printed after the declined confirmation.
                Assert.Single(PrintedIds(source, title));
                browser.Run("window.confirm = function () { return true; }");
                browser.Click(Labelled("Delete"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
            }
            // After the accepted Delete, the print page lists no event with that title.
            Assert.Empty(PrintedIds(source, title));
        }

        [Fact]
        public void AnExchangeEventsViewPageOpensItsEditPageByItsEditLinkAndDeletesItAfterTheConfirmation()
        {
            SaveEvent("EditExchangeEventPage.aspx", mailbox.ID, "Design review", "2027-02-24", null);
            EditAndDeleteOnTheViewPage("DispExchangeEventPage.aspx", "EditExchangeEventPage.aspx", mailbox.ID, "Design review");
        }

        [Fact]
        public void AGoogleEventsViewPageOpensItsEditPageByItsEditLinkAndDeletesItAfterTheConfirmation()
        {
            Guid google = SaveGoogleSource();
            SaveEvent("EditGoogleEventPage.aspx", google, "Pairing", "2027-02-24", null);
            EditAndDeleteOnTheViewPage("DispGoogleEventPage.aspx", "EditGoogleEventPage.aspx", google, "Pairing");
        }

        [Fact]
        public void ARecurringExchangeEventsEditSeriesOpensTheSeriesWhoseChangeShowsOnEveryOccurrence()
        {
            // A daily series that repeats every day and ends after three instances.
            SaveEvent("EditExchangeEventPage.aspx", mailbox.ID, "Yoga", "2027-02-01", null, new Dictionary<string, string>
            {
                { "RecurrenceCheckBox", "on" },
                { "RecurrenceTypeRadioButtonList", "0" },
                { "DailyType", "DailyType0RadioButton" },
                { "DailyDayFrequencyTextBox", "1" },
                { "DateRangeEndType", "DateRangeEndType1RadioButton" },
                { "RepeatInstancesTextBox", "3" },
            });
            using (var browser = new Browser())
            {
                // The view page of the second occurrence, so Edit series is reached from an
                // occurrence rather than from the first event.
                browser.Open(EventPage("DispExchangeEventPage.aspx", mailbox.ID, PrintedIds(mailbox.ID, "Yoga")[1]));
                browser.Click(Labelled("Edit series"));
                // The wait for a filled start date and a complete document makes sure the series
                // has loaded before the location is typed.
                browser.WaitFor("location.pathname.indexOf('/EditExchangeEventPage.aspx') > 0 && document.getElementById('ctl00_PlaceHolderMain_StartDatePicker_StartDatePickerDate').value !== '' && document.readyState === 'complete'");
                browser.Type("document.getElementById('ctl00_PlaceHolderMain_LocationTextBox')", "Gym");
                browser.Click(Labelled("Save"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
            }
            string month = WebUtility.HtmlDecode(host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + mailbox.ID));
            // All three occurrences carry the new location, so Edit series changed the series
            // itself.
            Assert.Equal(3, Regex.Matches(month, "\"Title\":\"Yoga\",\"Location\":\"Gym\"").Count);
        }

        [Fact]
        public void TheExchangeEditPageShowsOneSetOfMonthlyAndYearlyControlsAndSavesTheMonthlyRecurrencePickedThere()
        {
            SaveEvent("EditExchangeEventPage.aspx", mailbox.ID, "Board meeting", "2027-02-04", null);
            using (var browser = new Browser())
            {
                browser.Open(EventPage("EditExchangeEventPage.aspx", mailbox.ID, PrintedIds(mailbox.ID, "Board meeting")[0]));
                // Exactly one monthly and one yearly radio button of this kind exist on the page.
                Assert.Equal(2, browser.Run("document.querySelectorAll('[id$=MonthlyType1RadioButton], [id$=YearlyType1RadioButton]').length"));
                // The first Thursday of every month, three times.
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_RecurrenceCheckBox')");
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_RecurrenceTypeRadioButtonList_2')");
                browser.Click("document.querySelector('[id$=MonthlyType1RadioButton]')");
                // Typing letters into the open drop-down selects the first entry that matches
                // them, and Enter confirms it.
                browser.Click("document.querySelector('[id$=MonthlyByDayDaySelect]')");
                browser.Press("t", "h", "Enter");
                browser.Type("document.querySelector('[id$=MonthlyByDayMonthFrequencyTextBox]')", "1");
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_DateRangeEndType1RadioButton')");
                browser.Type("document.getElementById('ctl00_PlaceHolderMain_RepeatInstancesTextBox')", "3");
                browser.Click(Labelled("Save"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
            }
            // Three occurrences are saved, but the third one's month lies beyond the printed grid,
            // so only two starts appear.
            Assert.Equal(new[] { "02/04/2027", "03/04/2027" }, PrintedStarts(mailbox.ID, "Board meeting"));
        }

        // The second Tuesday, and the last Friday (the week list's last entry), of every month, three times.
        [Theory]
        [InlineData("s", "t", "02/09/2027", "1 TU")]
        [InlineData("l", "f", "02/26/2027", "4 FR")]
        public void ARecurringGoogleEventsEditSeriesOpensTheSeriesWithTheMonthlyRulePickedOnItsEditPage(string week, string day, string february, string shown)
        {
            // Each Google test saves its own source through the settings page first.
            Guid google = SaveGoogleSource();
            SaveEvent("EditGoogleEventPage.aspx", google, "Sprint review", "2027-02-09", null);
            using (var browser = new Browser())
            {
                browser.Open(EventPage("EditGoogleEventPage.aspx", google, PrintedIds(google, "Sprint review")[0]));
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_RecurrenceCheckBox')");
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_RecurrenceTypeRadioButtonList_2')");
                browser.Click("document.querySelector('[id$=MonthlyType1RadioButton]')");
                // The week-of-month and the day drop-downs are each set by typing letters, as
                // given by the theory's data.
                browser.Click("document.querySelector('[id$=MonthlyByDayWeekOfMonthSelect]')");
                browser.Press(week, "Enter");
                browser.Click("document.querySelector('[id$=MonthlyByDayDaySelect]')");
                browser.Press(day, "Enter");
                browser.Type("document.querySelector('[id$=MonthlyByDayMonthFrequencyTextBox]')", "1");
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_DateRangeEndType1RadioButton')");
                browser.Type("document.getElementById('ctl00_PlaceHolderMain_RepeatInstancesTextBox')", "3");
                browser.Click(Labelled("Save"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");

                // Only one start is printed, because the next month's occurrence falls after the
                // few days of that month that the grid shows.
                Assert.Equal(new[] { february }, PrintedStarts(google, "Sprint review"));
                browser.Open(EventPage("DispGoogleEventPage.aspx", google, PrintedIds(google, "Sprint review").Single()));
                browser.Click(Labelled("Edit series"));
                browser.WaitFor("location.pathname.indexOf('/EditGoogleEventPage.aspx') > 0 && document.readyState === 'complete'");
                // Reopening through Edit series must show the monthly option ticked and the same
                // week index and day value that were picked, for example true 1 TU.
                Assert.Equal("true " + shown, browser.Run("document.querySelector('[id$=MonthlyType1RadioButton]').checked + ' ' + " +
                    "document.querySelector('[id$=MonthlyByDayWeekOfMonthSelect]').selectedIndex + ' ' + document.querySelector('[id$=MonthlyByDayDaySelect]').value"));
            }
        }

        // A daily Google series opened by an occurrence's Edit series and saved with its recurrence unticked is one event.
        [Fact]
        public void AGoogleSeriesSavedWithItsRecurrenceUntickedBecomesOneEvent()
        {
            Guid google = SaveGoogleSource();
            // The range start date is given explicitly, along with a daily, three-instance rule.
            SaveEvent("EditGoogleEventPage.aspx", google, "Standup", "2027-02-01", null, new Dictionary<string, string>
            {
                { "RecurrenceCheckBox", "on" },
                { "RecurrenceTypeRadioButtonList", "0" },
                { "DailyType", "DailyType0RadioButton" },
                { "DailyDayFrequencyTextBox", "1" },
                { "DateRangeStartDatePicker$DateRangeStartDatePickerDate", "2027-02-01" },
                { "DateRangeEndType", "DateRangeEndType1RadioButton" },
                { "RepeatInstancesTextBox", "3" },
            });
            using (var browser = new Browser())
            {
                browser.Open(EventPage("DispGoogleEventPage.aspx", google, PrintedIds(google, "Standup")[1]));
                browser.Click(Labelled("Edit series"));
                browser.WaitFor("location.pathname.indexOf('/EditGoogleEventPage.aspx') > 0 && document.readyState === 'complete'");
                // The box loads ticked for a series, so this click unticks it.
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_RecurrenceCheckBox')");
                browser.Click(Labelled("Save"));
                browser.WaitFor("location.pathname === '/Rollup.aspx'");
            }
            // One start remains, the first day's, so the series became a single event.
            Assert.Equal(new[] { "02/01/2027" }, PrintedStarts(google, "Standup"));
        }

        /// <summary>
        /// The prefix the content placeholder adds to the names of every posted field.
        /// </summary>
        const string Main = "ctl00$PlaceHolderMain$";

        // A settings page's Save, the callback its OK button sends with the form's fields; the reply "True=$=<next page>".
        string SaveSettings(string page, Dictionary<string, string> values)
        {
            // The page's own hidden fields are fetched first, and the given values are then
            // written under the placeholder prefix.
            string path = "_layouts/15/ElriFen.Calendar/" + page + "?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx";
            Dictionary<string, string> fields = HiddenFields(host.Get(path));
            foreach (var value in values)
                fields[Main + value.Key] = value.Value;
            // These two fields make the post an ASP.NET page callback, not a postback, so the
            // reply is the callback's text and no redirect has to be handled.
            fields["__CALLBACKID"] = "__Page";
            fields["__CALLBACKPARAM"] = "Save";
            return host.Post(path, "application/x-www-form-urlencoded", Form(fields), request => { });
        }

        // An event of 10:00 to 11:00 saved on an event page by a user (the farm's default one when none), with the
        // recurrence section's fields when given.
        void SaveEvent(string page, Guid source, string title, string day, string user, Dictionary<string, string> recurrence = null)
        {
            // IsDlg=1 opens the page in its dialog form, the same form the settings and view pages
            // open.
            string path = "_layouts/15/ElriFen.Calendar/" + page + "?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + source + "&IsDlg=1";
            Dictionary<string, string> fields = HiddenFields(host.Get(path));
            fields[Main + "TitleTextBox"] = title;
            fields[Main + "StartDatePicker$StartDatePickerDate"] = day;
            fields[Main + "StartDatePicker$StartDatePickerDateHours"] = "10";
            fields[Main + "StartDatePicker$StartDatePickerDateMinutes"] = "0";
            fields[Main + "EndDatePicker$EndDatePickerDate"] = day;
            fields[Main + "EndDatePicker$EndDatePickerDateHours"] = "11";
            fields[Main + "EndDatePicker$EndDatePickerDateMinutes"] = "0";
            fields[Main + "SaveButton"] = "Save";
            // The recurrence fields are written after the base fields, so they can also override
            // them.
            foreach (var value in recurrence ?? new Dictionary<string, string>())
                fields[Main + value.Key] = value.Value;
            // Redirects are not followed. A Basic header is sent only when a user is given, with
            // the domain prefix added and a password that is always the same.
            host.Post(path, "application/x-www-form-urlencoded", Form(fields), request =>
            {
                request.AllowAutoRedirect = false;
                if (user != null)
                    request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ELRIFEN\\" + user + ":any"));
            });
        }

        // The start of each event of a source in February 2027's month, as the print page has them.
        string[] PrintedStarts(Guid source, string title)
        {
            string month = WebUtility.HtmlDecode(host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + source));
            // The lazy match runs from the title to the first StartDate after it on the same line.
            // It keeps the part before the space, so a value of the form MM/dd/yyyy HH:mm:ss
            // yields MM/dd/yyyy.
            return Regex.Matches(month, "\"Title\":\"" + title + "\".*?\"StartDate\":\"([^ ]+) ").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // The ids of a source's events of a title in February 2027's month, as the print page has them.
        string[] PrintedIds(Guid source, string title)
        {
            string month = WebUtility.HtmlDecode(host.Get("_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=" + WebPartId +
                "&crollupUrl=/Rollup.aspx&viewType=Month&date=2027-02-12&accessors=" + source));
            // The ID key must come directly before the title key, as the event JSON writes them.
            return Regex.Matches(month, "\"ID\":\"([^\"]+)\",\"Title\":\"" + title + "\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // A Google source saved through its settings page with the service account's key uploaded there.
        Guid SaveGoogleSource()
        {
            // The upload's reply body is the key text, which is passed back through the settings
            // page's hidden field.
            string key;
            using (var client = new WebClient())
                key = System.Text.Encoding.UTF8.GetString(client.UploadFile(host.Url + "_layouts/15/ElriFen.Calendar/AjaxHandlerPage.aspx?action=uploadP12Key",
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fixtures", "google-service-account.p12")));
            // True=$= shows that the callback accepted the settings.
            Assert.Contains("True=$=", SaveSettings("GoogleCalendarSettingPage.aspx", new Dictionary<string, string>
            {
                { "CalendarNameTextBox", "Alice's Google calendar" },
                { "EnabledCheckBox", "on" },
                { "ServiceAccountTextBox", "calendar-rollup@elrifen-test.iam.gserviceaccount.com" },
                { "UserAccountTextBox", "alice@contoso.test" },
                { "AvailableCalendarDropDownList", "alice@contoso.test" },
                { "PrivateKeyFileHiddenField", key },
                { "PermissionSettingControl$AddUserAssignControl$AssignTypeRDBList", "0" },
                { "PermissionSettingControl$EditUserAssignControl$AssignTypeRDBList", "0" },
                { "PermissionSettingControl$DeleteUserAssignControl$AssignTypeRDBList", "0" },
            }));
            // The new source is found by its title in the saved profile, and its ID is returned.
            return StoredProfile().AccessorProfiles.Single(a => a.Title == "Alice's Google calendar").ID;
        }

        [Fact]
        public void AnExchangeSourceSavedOnItsSettingsPageKeepsItsOptionsAndOnlyItsNamedPeopleAddEvents()
        {
            // Only one person is given the add permission; edit and delete stay at the default
            // type.
            string reply = SaveSettings("ExchangeCalendarSettingPage.aspx", new Dictionary<string, string>
            {
                { "CalendarNameTextBox", "Bob's mailbox" },
                { "EnabledCheckBox", "on" },
                { "ExchangeVersionDropDownList", "4" },
                { "ServiceUrlTextBox", "https://mail.contoso.test/EWS/Exchange.asmx" },
                { "UserNameTextBox", "contoso\\bob" },
                { "PasswordTextBox", "secret" },
                // A browser posts a ticked box of the list with its item's value.
                { "AdditionalInfoOptCheckBoxList$0", "Location" },
                { "PermissionSettingControl$AddUserAssignControl$AssignTypeRDBList", "1" },
                { "PermissionSettingControl$AddUserAssignControl$SpecifyPeople", "ELRIFEN\\alice" },
                { "PermissionSettingControl$EditUserAssignControl$AssignTypeRDBList", "0" },
                { "PermissionSettingControl$DeleteUserAssignControl$AssignTypeRDBList", "0" },
            });
            // True=$= marks the callback as accepted.
            Assert.Contains("True=$=", reply);

            var saved = (ExchangeAccessorProfile)StoredProfile().AccessorProfiles.Single(a => a.Title == "Bob's mailbox");
            // The domain part of the user name typed on the page is dropped before saving.
            Assert.Equal("bob", saved.UserName);
            Assert.True(saved.ShowLocationInEventBar);
            Assert.False(saved.ShowOrganizerInEventBar);
            Assert.False(saved.AddPermission.ByDefault);
            Assert.Equal(new[] { "ELRIFEN\\alice" }, saved.AddPermission.People);
            Assert.True(saved.EditPermission.ByDefault);

            // Both users post events, but only the one named in the add permission gets an event
            // into the mailbox.
            SaveEvent("EditExchangeEventPage.aspx", saved.ID, "Lunch of bob", "2027-02-17", "bob");
            SaveEvent("EditExchangeEventPage.aspx", saved.ID, "Lunch of alice", "2027-02-18", "alice");
            Assert.Empty(PrintedStarts(saved.ID, "Lunch of bob"));
            Assert.Equal(new[] { "02/18/2027" }, PrintedStarts(saved.ID, "Lunch of alice"));
        }

        // A saved Exchange source's settings page keeps the password off the page, and its OK keeps the saved password.
        [Fact]
        public void AnExchangeSourcesSettingsPageShowsNotItsPasswordAndItsOKKeepsIt()
        {
            // The mailbox source here is the one the farm was built with; its page must not
            // contain the stored password.
            string path = "_layouts/15/ElriFen.Calendar/ExchangeCalendarSettingPage.aspx?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + mailbox.ID;
            Assert.DoesNotContain("secret", host.Get(path));
            using (var browser = new Browser())
            {
                browser.Open(host.Url + path);
                // OK is pressed with the password box empty, as the page loaded.
                browser.Click("document.getElementById('ctl00_PlaceHolderMain_BottomOKButton')");
                browser.WaitFor("location.pathname.indexOf('MainSettingPage.aspx') >= 0");
            }
            // The stored password is unchanged after that OK.
            Assert.Equal("secret", ((ExchangeAccessorProfile)StoredProfile().AccessorProfiles.Single(a => a.ID == mailbox.ID)).Password);
        }

        [Fact]
        public void AWeeklySeriesOnTwoWeekdaysMadeOnTheExchangeAndGoogleEventPagesIsShownOnThoseDays()
        {
            Guid google = SaveGoogleSource();

            // Weekly on Tuesday and Thursday from Monday 1 February with no end; the week days' boxes post their values.
            var weekly = new Dictionary<string, string>
            {
                { "RecurrenceCheckBox", "on" },
                { "RecurrenceTypeRadioButtonList", "1" },
                { "WeekFrequencyTextBox", "1" },
                { "DateRangeStartDatePicker$DateRangeStartDatePickerDate", "2027-02-01" },
                { "DateRangeEndType", "DateRangeEndType0RadioButton" },
            };
            // The Exchange page takes full day names. The Google page, below, takes two-letter
            // codes in the same boxes.
            weekly["WeeklyMultiDaysCheckBoxList$2"] = "Tuesday";
            weekly["WeeklyMultiDaysCheckBoxList$4"] = "Thursday";
            SaveEvent("EditExchangeEventPage.aspx", mailbox.ID, "Yoga", "2027-02-01", null, weekly);
            weekly["WeeklyMultiDaysCheckBoxList$2"] = "TU";
            weekly["WeeklyMultiDaysCheckBoxList$4"] = "TH";
            SaveEvent("EditGoogleEventPage.aspx", google, "Pairing", "2027-02-01", null, weekly);

            // With no end date, every Tuesday and Thursday in the grid is printed. That is eight
            // in the month plus the two in the following month's first days, ten in all.
            string[] february = { "02/02/2027", "02/04/2027", "02/09/2027", "02/11/2027", "02/16/2027", "02/18/2027", "02/23/2027", "02/25/2027", "03/02/2027", "03/04/2027" };
            Assert.Equal(february, PrintedStarts(mailbox.ID, "Yoga"));
            Assert.Equal(february, PrintedStarts(google, "Pairing"));
        }

        [Fact]
        public void AnExternalContentTypeSourceIsSavedWithTheTypePickedOnItsSettingsPage()
        {
            // The picker's value is the namespace and the entity name joined by a hash sign. The
            // saved profile must have split them apart.
            Assert.Contains("True=$=", SaveSettings("ECTCalendarSettingPage.aspx", new Dictionary<string, string>
            {
                { "CalendarNameTextBox", "Fleet bookings" },
                { "EnabledCheckBox", "on" },
                { "ExternalContentTypePicker", "http://contoso/fleet#Booking" },
                { "IdentifierDropDownList", "BookingId" },
                { "ColumnTitleDropDownList", "Vehicle" },
                { "ColumnStartTimeDropDownList", "From" },
                { "ColumnEndTimeDropDownList", "To" },
                { "PermissionSettingControl$AddUserAssignControl$AssignTypeRDBList", "0" },
                { "PermissionSettingControl$EditUserAssignControl$AssignTypeRDBList", "0" },
                { "PermissionSettingControl$DeleteUserAssignControl$AssignTypeRDBList", "0" },
            }));
            var saved = (ECTAccessorProfile)StoredProfile().AccessorProfiles.Single(a => a.Title == "Fleet bookings");
            Assert.Equal("http://contoso/fleet", saved.ExternalContentTypeNamespace);
            Assert.Equal("Booking", saved.ExternalContentTypeName);
            Assert.Equal("From", saved.StartDateColumnName);
        }

        [Fact]
        public void ThePermissionAndBasicSettingsAreSavedOnOKAndShownAgain()
        {
            string query = "?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx";
            string permissionPage = "_layouts/15/ElriFen.Calendar/PermissionSettingPage.aspx" + query;
            Dictionary<string, string> fields = HiddenFields(host.Get(permissionPage));
            // Type 1 restricts the web part to the people named in the editor, which the saved
            // profile's ByDefault and People show below.
            fields[Main + "PermissionTypeRadioButtonList"] = "1";
            fields[Main + "PermissionPeopleEditor"] = "ELRIFEN\\bob";
            fields[Main + "OKButton"] = "OK";
            // With redirects not followed, the reply must still point to the main settings page.
            Assert.Contains("MainSettingPage.aspx", host.Post(permissionPage, "application/x-www-form-urlencoded", Form(fields), request => request.AllowAutoRedirect = false));

            string basicPage = "_layouts/15/ElriFen.Calendar/BasicSettingPage.aspx" + query;
            fields = HiddenFields(host.Get(basicPage));
            // The view type is posted as the number of its enum value.
            fields[Main + "ViewsDropDownList"] = ((int)ElriFen.Calendar.CalendarViewType.Agenda).ToString();
            fields[Main + "AutoRefreshCheck"] = "on";
            fields[Main + "AutoRefreshTime"] = "5";
            fields[Main + "AutoRefreshTimeValue"] = "5";
            // The value 2 is saved as showing the agenda by day, as the assertion below checks.
            fields[Main + "RBLAgendViewShow"] = "2";
            fields[Main + "OKButton"] = "OK";
            Assert.Contains("MainSettingPage.aspx", host.Post(basicPage, "application/x-www-form-urlencoded", Form(fields), request => request.AllowAutoRedirect = false));

            CalendarProfile profile = StoredProfile();
            Assert.False(profile.Permission.ByDefault);
            Assert.Equal(new[] { "ELRIFEN\\bob" }, profile.Permission.People);
            Assert.Equal(ElriFen.Calendar.CalendarViewType.Agenda, profile.BasicSetting.DefaultView);
            Assert.Equal("5", profile.BasicSetting.RefreshTime);
            Assert.Equal(AgendViewShow.ByDay, profile.BasicSetting.AgendViewShowMode);

            // Opening the pages again must show the saved choices as checked or filled.
            Assert.Contains("PermissionTypeRadioButtonList\" value=\"1\" checked=\"checked\"", host.Get(permissionPage));
            string basic = host.Get(basicPage);
            Assert.Contains("RBLAgendViewShow\" value=\"2\" checked=\"checked\"", basic);
            Assert.Contains("value=\"5\" name=\"ctl00$PlaceHolderMain$AutoRefreshTime\"", basic);
        }

        [Fact]
        public void TheMonthIsExportedAsAPdfWithTheEventsOfTheChosenSourcesInTheirColours()
        {
            // Import mode opens the exported PDF read-only, which is enough to inspect it.
            using (PdfDocument both = PdfReader.Open(new MemoryStream(Export(team.ID + "," + holidays.ID)), PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, both.PageCount);
                // The title comes from the web part's Title; the subject is always Calendar
                // Rollup.
                Assert.Equal("Team rollup", both.Info.Title);
                Assert.Equal("Calendar Rollup", both.Info.Subject);
                PdfDictionary picture = Picture(both);
                // The picture is the 900-pixel calendar panel and a 10-pixel margin; the page is sized to it.
                Assert.Equal(910, picture.Elements.GetInteger("/Width"));
                // A page 935 pixels wide, at 0.75 points per pixel, is 701.25 points, compared to
                // one decimal place.
                Assert.Equal((910 + 25) * 0.75, both.Pages[0].Width.Point, 1);
                Assert.True(HasColour(picture, 0xc0, 0x00, 0x00), "no event of Team");
                Assert.True(HasColour(picture, 0x00, 0xa0, 0x00), "no event of Holidays");
            }

            // With only Team chosen, Holidays' green must not appear anywhere.
            using (PdfDocument teamOnly = PdfReader.Open(new MemoryStream(Export(team.ID.ToString())), PdfDocumentOpenMode.Import))
            {
                PdfDictionary picture = Picture(teamOnly);
                Assert.True(HasColour(picture, 0xc0, 0x00, 0x00), "no event of Team");
                Assert.False(HasColour(picture, 0x00, 0xa0, 0x00), "an event of Holidays, which was not chosen");
            }
        }

        // A source's settings page opened for a source the profile no longer has (a stale link) goes back to the main one.
        [Theory]
        [InlineData("SPListCalendarSettingPage.aspx")]
        [InlineData("ExchangeCalendarSettingPage.aspx")]
        [InlineData("GoogleCalendarSettingPage.aspx")]
        [InlineData("ECTCalendarSettingPage.aspx")]
        public void ASourcesSettingsPageForASourceNoLongerThereGoesBackToTheMainOne(string page)
        {
            // A new GUID names a source that no profile has. The reply must still carry the main
            // settings page's label with the web part's title.
            string reply = host.Get("_layouts/15/ElriFen.Calendar/" + page + "?crollupId=" + WebPartId + "&crollupUrl=/Rollup.aspx&accessorId=" + Guid.NewGuid());
            Assert.Contains("<span id=\"ctl00_PlaceHolderMain_WebPartNameLabel\">Team rollup</span>", reply);
        }
    }

    // The shipped farm (sites/farm.xml) on the host's port: its web part page /CalendarRollup.aspx on the Calendar list,
    // whose source shows the list's Location column too (a column its settings page offers).
    public class CalendarRollupShippedFarmTests : IDisposable
    {
        /// <summary>
        /// The web part's ID and page in the shipped farm, shared by every test in this class.
        /// </summary>
        const string Rollup = "?crollupId=g_calendarrollup&crollupUrl=/CalendarRollup.aspx";
        /// <summary>
        /// The shipped farm's fixed host address and authority are swapped for the running host's.
        /// The third Replace adds Location after EndDate in the escaped profile's ViewFields.
        /// </summary>
        readonly RunningHost host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
            .Replace("http://127.0.0.1:8080", url.TrimEnd('/')).Replace("localhost:8080", new Uri(url).Authority)
            .Replace("&lt;string&gt;EndDate&lt;/string&gt;&lt;/ViewFields&gt;", "&lt;string&gt;EndDate&lt;/string&gt;&lt;string&gt;Location&lt;/string&gt;&lt;/ViewFields&gt;"));

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheFilterSettingsPageOpensOnTheCalendarSourceOfTheShippedFarm()
        {
            string page = host.Get("_layouts/15/ElriFen.Calendar/CalendarFilterSettingPage.aspx" + Rollup);
            // The filter's columns, read from the source's list.
            Assert.Contains("\"InternalName\":\"Location\",\"DisplayName\":\"Location\",\"TypeAsString\":\"Text\"", page);
        }

        // The page as a browser shows it once its scripts have run: the month of today, drawn from the web part's callback.
        string BrowserView(string path)
        {
            // A fresh Chromium profile for each call, deleted in finally even when the browser
            // fails.
            string profile = Path.Combine(Path.GetTempPath(), "chromium-" + Guid.NewGuid().ToString("N"));
            // The virtual-time budget lets the page's scripts and callbacks run before the DOM is
            // dumped to standard output.
            var start = new System.Diagnostics.ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run " +
                "--disable-background-networking --disable-component-update --disable-sync --user-data-dir=" + profile +
                " --virtual-time-budget=15000 --dump-dom " + host.Url + path)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            try
            {
                using (var browser = System.Diagnostics.Process.Start(start))
                {
                    // Standard error is drained asynchronously so that a full error pipe cannot
                    // stall the browser while standard output is read.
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

        [Fact]
        public void TheListSourcesShownFieldsArePickedAndOrderedByClicksAndSaved()
        {
            using (var browser = new Browser())
            {
                // The GUID is the shipped farm's calendar source, and the day-view test below uses
                // the same one.
                browser.Open(host.Url + "_layouts/15/ElriFen.Calendar/SPListCalendarSettingPage.aspx" + Rollup + "&accessorId=d7d957b2-0000-4000-8000-0000000000a3");
                // Title removed, Description added and moved up above Location, then OK.
                browser.Run("var byId = function (id) { return document.getElementById('ctl00_PlaceHolderMain_' + id); };" +
                    "var choose = function (list, value) { Array.prototype.forEach.call(byId(list).options, function (o) { o.selected = o.value === value; }); byId(list).onchange(); };" +
                    "choose('FieldPicker_ResultSelect', 'Title'); byId('FieldPicker_RemoveButton').click();" +
                    "choose('FieldPicker_CandidateSelect', 'Description'); byId('FieldPicker_AddButton').click();" +
                    "choose('FieldPicker_ResultSelect', 'Description'); byId('FieldPicker_MoveUpButton').click(); byId('BottomOKButton').click()");
                // Reaching the main settings page shows that OK completed its save.
                browser.WaitFor("location.pathname.indexOf('MainSettingPage.aspx') >= 0");
            }
            XElement webPart = XDocument.Load(host.FarmPath).Descendants("WebPart").Single(w => (string)w.Attribute("ID") == "g_calendarrollup");
            var profile = ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Deserialize(webPart.Elements("Property").Single(p => (string)p.Attribute("Name") == "ProfileInfo").Value);
            // Starting from EventDate, EndDate, Title and Location, Title is removed and
            // Description is added after Location and then moved up, which leaves this order.
            Assert.Equal(new[] { "EventDate", "EndDate", "Description", "Location" }, profile.AccessorProfiles.Single().ViewFields);
        }

        [Fact]
        public void ThePrintPagesDayViewShowsThatDaysEventsInABrowser()
        {
            string dom = BrowserView("_layouts/15/ElriFen.Calendar/PrintDialog.aspx" + Rollup +
                "&viewType=Day&date=2020-01-13&accessors=d7d957b2-0000-4000-8000-0000000000a3");
            // The shipped Calendar list's event, laid under the day's head.
            Assert.Matches("(?s)<th class=\"ms-acal-day-top\"[^>]*date=\"2020-01-13\">.*<div class=\"ms-acal-item[^>]*><div class=\"ms-acal-mdiv\">[^<]*Team meeting</div>", dom);
        }

        [Fact]
        public void AnEventAddedThroughTheRollupsAddLinkAndEditorIsShownOnItsDay()
        {
            // Day 20 of the current month always lies in the month the rollup page shows.
            string day = "document.querySelector('.ms-acal-rootdiv div[date=\"" + new DateTime(DateTime.Today.Year, DateTime.Today.Month, 20).ToString("yyyy-MM-dd") + "\"]')";
            const string title = "document.querySelector('.spb-eventeditor input[id$=EventTitleTextBox]')";
            using (var browser = new Browser())
            {
                browser.Open(host.Url + "CalendarRollup.aspx");
                // The wait for the events' data attribute ensures the grid has been drawn before
                // the day is clicked.
                browser.WaitFor("!!document.querySelector('.ms-acal-rootdiv .defaultEvents[data]')");
                // The pointer on the day shows its add link, which opens the editor; Save adds the event.
                browser.Click(day);
                browser.Click("document.querySelector('a[evtid=new_item]')");
                browser.WaitFor("document.querySelector('.spb-eventeditor').style.display === 'block'");
                browser.Type(title, "Budget review");
                browser.Click("document.querySelector('.spb-eventeditor input[type=submit]')");
                // Waiting for the title in the day cell shows that the saved event was redrawn.
                browser.WaitFor(day + ".textContent.indexOf('Budget review') >= 0");
            }
            // The new item was written into the farm file's Calendar list.
            Assert.Contains("<Value Name=\"Title\">Budget review</Value>", File.ReadAllText(host.FarmPath));
        }

        [Fact]
        public void TheRollupPageShowsTheMonthsEventsOfTheCalendarListInABrowser()
        {
            DateTime today = DateTime.Today;
            // Days 9 and 20 of today's month, which the rollup page shows by default.
            var days = new[] { new DateTime(today.Year, today.Month, 9), new DateTime(today.Year, today.Month, 20) };
            const string field = "ctl00$PlaceHolderMain$ListFormWebPart$ListFieldIterator$CompositeField_{0}$ctl00$FormField$ctl00$TextField";
            // Each event is posted through the list's new-item form with its fields named by the
            // list form's control path.
            foreach (var e in new[] { Tuple.Create("Board meeting", days[0]), Tuple.Create("Winter party", days[1]) })
            {
                Dictionary<string, string> fields = CalendarRollupHostTests.HiddenFields(host.Get("Lists/Calendar/NewForm.aspx"));
                fields[string.Format(field, "Title")] = e.Item1;
                fields[string.Format(field, "EventDate")] = e.Item2.ToString("yyyy-MM-dd") + " 10:00";
                fields[string.Format(field, "EndDate")] = e.Item2.ToString("yyyy-MM-dd") + " 11:00";
                fields["ctl00$PlaceHolderMain$ListFormWebPart$SaveItem"] = "Save";
                host.Post("Lists/Calendar/NewForm.aspx", "application/x-www-form-urlencoded", CalendarRollupHostTests.Form(fields), request => request.AllowAutoRedirect = false);
            }

            string dom = BrowserView("CalendarRollup.aspx");
            Assert.Contains("<table class=\"ms-acal-month\"", dom);
            // Each event in the item cell of its day.
            Assert.Matches("date=\"" + days[0].ToString("yyyy-MM-dd") + "\">\\s*<div class=\"ms-acal-item[^>]*><div class=\"ms-acal-mdiv\">[^<]*Board meeting</div>", dom);
            Assert.Matches("date=\"" + days[1].ToString("yyyy-MM-dd") + "\">\\s*<div class=\"ms-acal-item[^>]*><div class=\"ms-acal-mdiv\">[^<]*Winter party</div>", dom);
        }
    }
}
