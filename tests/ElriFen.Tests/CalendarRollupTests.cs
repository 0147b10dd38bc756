/*
 * Tests the calendar rollup end to end against a farm built from an XML file in a fresh temporary
 * folder. The constructor writes the farm and a bookings store, opens the farm, sets EWS_STORE and
 * installs an HttpContext, and Dispose undoes each of these. Each test builds accessor profiles
 * (calendar lists, an Exchange mailbox, a Google calendar, an external content type) and hands
 * them to an EventManager through Rollup. It then compares the sorted title-and-day strings that
 * Titles builds. Farm, EventFields, ListSource and MailboxSource are internal so other tests can
 * build the same farm and sources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using ElriFen.Calendar;
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using ElriFen.License;
using ElriFen.License.Management;
using ProjectGlobal = ElriFen.Calendar.ProjectGlobal;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using ExchangeVersion = ElriFen.Calendar.Model.ExchangeVersion;
using Recurrence = Microsoft.Exchange.WebServices.Data.Recurrence;

namespace ElriFen.Tests
{
    /// <summary>
    /// 009 Calendar Rollup on a farm from a farm file: two calendar lists (one with a weekly series), an Exchange
    /// mailbox, a Google calendar and an external list (BCS) rolled up by the web part's event manager into a month and
    /// an agenda week, a filter, the REST service's add and delete, the filter page's AJAX check and the licence refusal
    /// after the trial (the pages are in CalendarRollupHostTests).
    /// </summary>
    public class CalendarRollupTests : IDisposable
    {
        /// <summary>
        /// Used for the farm's web application URL, the list sources' WebUrl and the ambient
        /// request. Farm and ListSource trim a trailing slash before using it.
        /// </summary>
        private const string SiteUrl = "http://127.0.0.1:8080";
        /// <summary>
        /// Fixed rather than generated, so list and Google profiles can name the web without
        /// reading the farm back; Farm writes it as the only web's Id.
        /// </summary>
        internal static readonly Guid WebId = new Guid("ca1e0da0-0000-4000-8000-000000000001");
        /// <summary>
        /// Unique per test instance because xUnit builds a new instance for every test. It holds
        /// farm.xml, bookings.xml and the ews and google stores, and Dispose deletes it with
        /// everything inside.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "calendar-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor overwrites the variable, so Dispose can put it back; it
        /// is null when the variable was unset.
        /// </summary>
        private readonly string previousEwsStore = Environment.GetEnvironmentVariable("EWS_STORE");

        /// <summary>
        /// The steps run in order: folder, farm file and bookings store on disk, then the farm
        /// opened, then the process-wide settings that later code reads.
        /// </summary>
        public CalendarRollupTests()
        {
            // Must exist before either file below is written.
            Directory.CreateDirectory(folder);
            string farmFile = Path.Combine(folder, "farm.xml");
            // No pages are passed. The farm content adds the Business Data Connectivity service
            // and the Fleet system, whose instance names its store only by the relative file name
            // bookings.xml.
            File.WriteAllText(farmFile, Farm(SiteUrl, folder, string.Empty,
                // The Business Data Connectivity service with one external content type, the fleet's bookings, whose rows
                // are in bookings.xml beside the farm file.
                "<Services><Service Id=\"" + Guid.NewGuid() + "\" Name=\"\" TypeName=\"Microsoft.SharePoint.BusinessData.SharedService.BdcService, Microsoft.SharePoint\" /></Services>" +
                "<BusinessData><LobSystem Name=\"Fleet\"><LobSystemInstance Name=\"FleetStore\" Store=\"bookings.xml\" />" +
                "<Entity Id=\"1\" Namespace=\"http://contoso/fleet\" Name=\"Booking\">" +
                "<Method Name=\"ReadList\" Type=\"IdEnumerator\" /><Method Name=\"ReadItem\" Type=\"SpecificFinder\" />" +
                "<Field Name=\"BookingId\" TypeName=\"System.Int32\" Identifier=\"true\" /><Field Name=\"Vehicle\" TypeName=\"System.String\" />" +
                "<Field Name=\"From\" TypeName=\"System.DateTime\" /><Field Name=\"To\" TypeName=\"System.DateTime\" />" +
                "</Entity></LobSystem></BusinessData>"));
            // Two bookings fall in February and one in April, so a February month rollup should
            // show exactly two of them.
            File.WriteAllText(Path.Combine(folder, "bookings.xml"), "<Rows>" +
                Booking(1, "Van 7", "2027-02-09T08:00:00Z", "2027-02-09T10:00:00Z") +
                Booking(2, "Truck 2", "2027-02-22T13:00:00Z", "2027-02-23T12:00:00Z") +
                Booking(3, "Van 7", "2027-04-05T08:00:00Z", "2027-04-05T09:00:00Z") + "</Rows>");
            // Opened only after both files are on disk.
            SPFarm.Open(farmFile);
            // Points the Exchange accessor at an ews folder inside this test's folder, so mailbox
            // writes stay per test.
            Environment.SetEnvironmentVariable("EWS_STORE", Path.Combine(folder, "ews"));
            // These app-domain values give the request below an application path and a virtual
            // root of "/"; Dispose clears both.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // SPContext.Current, which the first test uses for regional settings, is reached
            // through this ambient context. Its request is the site's default.aspx with an empty
            // query string.
            HttpContext.Current = new HttpContext(
                new HttpRequest("default.aspx", SiteUrl + "/default.aspx", string.Empty),
                new HttpResponse(new StringWriter()));
        }

        /// <summary>
        /// The farm: a web with two calendar lists, Team (a meeting and a weekly series in February 2027) and Holidays
        /// (a holiday in February, an offsite in March); pages: more of the web's content (web part pages).
        /// </summary>
        /// <summary>A calendar list's columns (Category: Meeting or Holiday).</summary>
        internal const string EventFields =
                "<Fields>" +
                "<Field ID=\"{fa564e0f-0c70-4ab9-b863-0177e6ddd247}\" Name=\"Title\" StaticName=\"Title\" DisplayName=\"Title\" Type=\"Text\" Required=\"TRUE\" />" +
                "<Field ID=\"{64cd368d-2f95-4bfc-a1f9-8d4324ecb007}\" Name=\"EventDate\" StaticName=\"EventDate\" DisplayName=\"Start Time\" Type=\"DateTime\" Required=\"TRUE\" />" +
                "<Field ID=\"{2684f9f2-54be-429f-ba06-76754fc056bf}\" Name=\"EndDate\" StaticName=\"EndDate\" DisplayName=\"End Time\" Type=\"DateTime\" Required=\"TRUE\" />" +
                "<Field ID=\"{288f5f32-8462-4175-8f09-dd7ba29359a9}\" Name=\"Location\" StaticName=\"Location\" DisplayName=\"Location\" Type=\"Text\" />" +
                "<Field ID=\"{7d95d1f4-f5fd-4a70-90cd-b35abc9b5bc8}\" Name=\"fAllDayEvent\" StaticName=\"fAllDayEvent\" DisplayName=\"All Day Event\" Type=\"AllDayEvent\" />" +
                "<Field ID=\"{f2e63656-135e-4f1c-8fc2-ccbe74071901}\" Name=\"fRecurrence\" StaticName=\"fRecurrence\" DisplayName=\"Recurrence\" Type=\"Recurrence\" />" +
                "<Field ID=\"{dfcc8fff-7c4c-45d6-94ed-14ce0719efef}\" Name=\"RecurrenceID\" StaticName=\"RecurrenceID\" DisplayName=\"Recurrence ID\" Type=\"DateTime\" Hidden=\"TRUE\" />" +
                "<Field ID=\"{ca1e0da0-0000-4000-8000-0000000000f1}\" Name=\"EventType\" StaticName=\"EventType\" DisplayName=\"Event Type\" Type=\"Integer\" Hidden=\"TRUE\" />" +
                "<Field ID=\"{ca1e0da0-0000-4000-8000-0000000000f2}\" Name=\"RecurrenceData\" StaticName=\"RecurrenceData\" DisplayName=\"RecurrenceData\" Type=\"Note\" Hidden=\"TRUE\" />" +
                "<Field ID=\"{ca1e0da0-0000-4000-8000-0000000000f3}\" Name=\"MasterSeriesItemID\" StaticName=\"MasterSeriesItemID\" DisplayName=\"MasterSeriesItemID\" Type=\"Integer\" Hidden=\"TRUE\" />" +
                "<Field ID=\"{ca1e0da0-0000-4000-8000-0000000000f4}\" Name=\"Category\" StaticName=\"Category\" DisplayName=\"Category\" Type=\"Choice\">" +
                "<CHOICES><CHOICE>Meeting</CHOICE><CHOICE>Holiday</CHOICE></CHOICES></Field>" +
                "</Fields>";

        /// <summary>
        /// Returns the farm XML. The farmContent goes between the feature definitions and the web
        /// application, and pages go inside the web after the Holidays list. Every id is a new GUID
        /// except the web's. LogLocation is set to logFolder. NextId of 3 on each list follows its
        /// two items, so the next added item gets id 3.
        /// </summary>
        internal static string Farm(string siteUrl, string logFolder, string pages, string farmContent = "")
        {
            // The Team series recurs every Monday from the first of February, and its window ends
            // on the 28th. February 2027 begins on a Monday, so the occurrences fall on the 1st,
            // 8th, 15th and 22nd, which the month test expects.
            return
                "<Farm Id=\"" + Guid.NewGuid() + "\" LogLocation=\"" + logFolder + "\" DefaultUser=\"ELRIFEN\\administrator\" Administrators=\"ELRIFEN\\administrator\">" +
                "<FeatureDefinitions><FeatureDefinition Id=\"d7d957b2-65b4-4d49-ba04-9f081a0f6d7f\" Name=\"ElriFen.Calendar\" Title=\"Calendar Rollup\" Scope=\"Site\" Version=\"3.3.7.712\" /></FeatureDefinitions>" +
                farmContent +
                "<WebApplication Id=\"" + Guid.NewGuid() + "\" Name=\"SharePoint - 8080\" Url=\"" + siteUrl.TrimEnd('/') + "/\">" +
                "<Site Id=\"" + Guid.NewGuid() + "\" Url=\"/\" Owner=\"ELRIFEN\\administrator\">" +
                "<Web Id=\"" + WebId + "\" Url=\"/\" Title=\"Home\" Locale=\"1033\" Language=\"1033\" TimeZone=\"93\" TimeZoneId=\"UTC\" CalendarType=\"1\" Time24=\"TRUE\">" +
                "<List Id=\"" + Guid.NewGuid() + "\" Title=\"Team Calendar\" Url=\"Lists/Team\" BaseTemplate=\"106\" BaseType=\"0\" NextId=\"3\">" + EventFields +
                "<Items>" +
                Event(1, "Budget review", "2027-02-10T09:00:00Z", "2027-02-10T10:00:00Z", "Meeting", false, null) +
                Event(2, "Weekly standup", "2027-02-01T09:00:00Z", "2027-02-28T09:30:00Z", "Meeting", false,
                    "<recurrence><rule><firstDayOfWeek>su</firstDayOfWeek><repeat><weekly mo=\"TRUE\" weekFrequency=\"1\" /></repeat>" +
                    "<windowEnd>2027-02-28T09:30:00Z</windowEnd></rule></recurrence>") +
                "</Items></List>" +
                "<List Id=\"" + Guid.NewGuid() + "\" Title=\"Holidays\" Url=\"Lists/Holidays\" BaseTemplate=\"106\" BaseType=\"0\" NextId=\"3\">" + EventFields +
                "<Items>" +
                Event(1, "Company holiday", "2027-02-15T00:00:00Z", "2027-02-15T23:59:00Z", "Holiday", true, null) +
                Event(2, "March offsite", "2027-03-20T09:00:00Z", "2027-03-20T17:00:00Z", "Meeting", false, null) +
                "</Items></List>" + pages +
                "</Web>" +
                "<Users><User ID=\"1\" LoginName=\"ELRIFEN\\administrator\" Name=\"administrator\" IsSiteAdmin=\"TRUE\" /></Users>" +
                "</Site></WebApplication></Farm>";
        }

        /// <summary>
        /// Reverses the constructor's process-wide changes so the next test starts without this
        /// one's context, app paths or store setting.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            // Restoring a null value removes the variable again.
            Environment.SetEnvironmentVariable("EWS_STORE", previousEwsStore);
            // The recursive delete also removes the ews and google stores written by the tests.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Builds one list item. A series has fRecurrence and EventType both set to 1, and a single
        /// event has both set to 0. Only a series gets a RecurrenceData value. Title and dates go
        /// in unescaped, so callers must pass text without markup characters.
        /// </summary>
        private static string Event(int id, string title, string start, string end, string category, bool allDay, string recurrence)
        {
            // The recurrence is itself XML, so it is HTML-encoded to sit as text inside the Value
            // element rather than as child elements.
            return "<Item ID=\"" + id + "\" UniqueId=\"" + Guid.NewGuid() + "\" FSObjType=\"0\" Folder=\"\">" +
                "<Value Name=\"ContentTypeId\">0x0102</Value>" +
                "<Value Name=\"Title\">" + title + "</Value>" +
                "<Value Name=\"EventDate\">" + start + "</Value>" +
                "<Value Name=\"EndDate\">" + end + "</Value>" +
                "<Value Name=\"Category\">" + category + "</Value>" +
                "<Value Name=\"fAllDayEvent\">" + (allDay ? "1" : "0") + "</Value>" +
                "<Value Name=\"fRecurrence\">" + (recurrence != null ? "1" : "0") + "</Value>" +
                "<Value Name=\"EventType\">" + (recurrence != null ? "1" : "0") + "</Value>" +
                (recurrence != null ? "<Value Name=\"RecurrenceData\">" + HttpUtility.HtmlEncode(recurrence) + "</Value>" : string.Empty) +
                "</Item>";
        }

        /// <summary>
        /// Builds a source for a calendar list on the fixed web. The list URL gets a leading slash,
        /// and ListName repeats the title. Category is among the view fields, which the filter test
        /// conditions on.
        /// </summary>
        internal static SPListAccessorProfile ListSource(string title, string listUrl, string siteUrl = SiteUrl)
        {
            return new SPListAccessorProfile
            {
                ID = Guid.NewGuid(),
                Title = title,
                Enabled = true,
                AccessorType = CalendarAccessorType.SPList,
                WebId = WebId,
                WebUrl = siteUrl.TrimEnd('/'),
                WebRelativeUrl = "/",
                ListUrl = "/" + listUrl,
                ListName = title,
                ListBaseTemplate = (int)SPListTemplateType.Events,
                TitleColumnName = "Title",
                StartDateColumnName = "EventDate",
                EndDateColumnName = "EndDate",
                IsAllDayColumnName = "fAllDayEvent",
                ViewFields = new List<string> { "Title", "EventDate", "EndDate", "Category" },
                StyleRules = new List<CalendarItemStyleRule>()
            };
        }

        /// <summary>
        /// Rolls the sources up around a day for one view. Passing DateTime.MinValue as the third
        /// argument and asserting an empty error makes a failing source fail the test here, rather
        /// than surfacing as missing items.
        /// </summary>
        private static List<ICalendarItem> Rollup(EventManager manager, DateTime day, CalendarViewType view)
        {
            var items = new List<ICalendarItem>();
            string error = string.Empty;
            manager.Retrieve(day, view, DateTime.MinValue, ref items, ref error);
            Assert.Equal(string.Empty, error);
            return items;
        }

        private static string[] Titles(IEnumerable<ICalendarItem> items)
        {
            // Turns each item into its title plus its start's month and day, parsed with the
            // invariant culture. The strings are sorted ordinally, so the result does not depend
            // on retrieval order. Expected arrays must be written in ordinal order, e.g. "Company
            // holiday" before "Weekly standup". Duplicates are kept.
            return items.Select(i => i.Title + " " + DateTime.Parse(i.StartDate, System.Globalization.CultureInfo.InvariantCulture).ToString("MM-dd"))
                .OrderBy(t => t, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void TwoCalendarListsAndAWeeklySeriesAreRolledUpIntoTheMonthAndAnAgendaWeek()
        {
            var team = ListSource("Team", "Lists/Team");
            var holidays = ListSource("Holidays", "Lists/Holidays");
            var manager = new EventManager(new List<CalendarAccessorProfileBase> { team, holidays });

            // The month around the 12th picks up Budget review (10th), the holiday (15th) and the
            // four Monday standups. The Holidays list's March offsite falls outside the month.
            List<ICalendarItem> month = Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month);
            Assert.Equal(new[]
            {
                "Budget review 02-10", "Company holiday 02-15",
                "Weekly standup 02-01", "Weekly standup 02-08", "Weekly standup 02-15", "Weekly standup 02-22"
            }, Titles(month));
            // Each item says which source it came from; the series' occurrences carry their instance ids.
            Assert.Equal(4, month.Count(i => i.CalendarAccessorId == team.ID.ToString() && i.Title == "Weekly standup"));
            // An occurrence's id joins the series item id 2, a 0 and the occurrence's own start,
            // here the second Monday.
            Assert.Contains(month, i => i.ID == "2.0.2027-02-08T09:00:00Z" && i.IsRecurrence);
            Assert.True(month.Single(i => i.Title == "Company holiday").IsAllDayEvent);
            Assert.Equal(holidays.ID.ToString(), month.Single(i => i.Title == "Company holiday").CalendarAccessorId);

            // The 17th is a Wednesday. Its week contains only the 15th's holiday and standup;
            // Budget review (10th) and the 22nd's standup lie outside it.
            List<ICalendarItem> week = Rollup(manager, new DateTime(2027, 2, 17), CalendarViewType.AgendaWeek);
            Assert.Equal(new[] { "Company holiday 02-15", "Weekly standup 02-15" }, Titles(week));

            // The agenda view renders that week's events (the table the web part and the print page show).
            SPRegionalSettings settings = SPContext.Current.RegionalSettings;
            // Written in the current culture's format. The same string reaches CreateDateOptions
            // and ConvertToSimpleDate, so both read one format.
            string selected = new DateTime(2027, 2, 17).ToString();
            var options = CalendarUtility.CreateDateOptions(settings, SPCalendarType.Gregorian, selected);
            var profile = new CalendarProfile { AccessorProfiles = new List<CalendarAccessorProfileBase> { team, holidays } };
            // Renders the week's items with a profile holding both sources, under the id
            // "rollup1".
            string agenda = CalendarUtility.GenerateTable(settings, options, CalendarViewType.AgendaWeek,
                CalendarUtility.ConvertToSimpleDate(selected, options), week, profile, "rollup1");
            Assert.Contains("Weekly standup", agenda);
            Assert.Contains("Company holiday", agenda);
            // Budget review is not among the week's items, so the table must not show it.
            Assert.DoesNotContain("Budget review", agenda);
        }

        [Fact]
        public void AFilterOnACategoryColumnKeepsOnlyTheEventsThatMeetIt()
        {
            var manager = new EventManager(new List<CalendarAccessorProfileBase> { ListSource("Team", "Lists/Team"), ListSource("Holidays", "Lists/Holidays") });
            // A single equality condition on the Choice column. Only items whose Category matches
            // survive the rollup.
            manager.Conditions = new List<FilterCondition>
            {
                new FilterCondition { Column = "Category", DisplayName = "Category", DataType = "Choice", Operator = "Equal", Value = new[] { "Holiday" } }
            };

            // Only the holiday is categorised Holiday. The March offsite would not match anyway,
            // being a Meeting and outside the month.
            Assert.Equal(new[] { "Company holiday 02-15" }, Titles(Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month)));

            // Changes the same condition object in place, which the manager still holds. Meeting
            // then keeps Budget review plus four standups, which makes 5.
            manager.Conditions[0].Value = new[] { "Meeting" };
            Assert.Equal(5, Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month).Count);
        }

        /// <summary>An Exchange mailbox as the web part reads it: an Exchange 2013 server with the user's credentials.</summary>
        internal static ExchangeAccessorProfile MailboxSource()
        {
            // The web's zone (SharePoint number 93) is "GMT Standard Time" to the Exchange code, a Windows zone id; a
            // Windows server has it, and under Mono the test lays it out beside the system's zones under that name.
            string zone = Path.Combine("/usr/share/zoneinfo", "GMT Standard Time");
            // The copy is made only when the zone is missing and London's zone exists, so nothing
            // is written on systems without that zoneinfo tree.
            if (!File.Exists(zone) && File.Exists("/usr/share/zoneinfo/Europe/London"))
                File.Copy("/usr/share/zoneinfo/Europe/London", zone);
            return new ExchangeAccessorProfile
            {
                ID = Guid.NewGuid(),
                Title = "Alice's mailbox",
                Enabled = true,
                AccessorType = CalendarAccessorType.Exchange,
                Version = ExchangeVersion.Exchange2013,
                ServiceUrl = "https://mail.contoso.test/EWS/Exchange.asmx",
                UserName = "alice",
                DomainName = "contoso",
                Password = "secret",
                ViewFields = new List<string> { "Subject", "Start", "End", "Location" },
                StyleRules = new List<CalendarItemStyleRule>()
            };
        }

        [Fact]
        public void AnExchangeMailboxIsReadThroughItsReplacementBesideTheLists()
        {
            ExchangeAccessorProfile mailbox = MailboxSource();
            // Created through the accessor manager from the profile. The cast throws if the
            // manager returns another accessor type for an Exchange profile.
            var exchange = (ExchangeAccessor)CalendarAccessorManager.Create().CreateAccessor(mailbox);
            // An empty id adds a new appointment. The arguments are subject, start, end, location,
            // body, not all day and no recurrence; the test later finds it in the rollup.
            Assert.True(exchange.AddOrUpdateEvent(string.Empty, "Quarterly planning", new DateTime(2027, 2, 17, 14, 0, 0),
                new DateTime(2027, 2, 17, 15, 0, 0), "Room 4", "Plans for the quarter", false, null));
            // A daily pattern from the 22nd, every day, for three occurrences: the 22nd, 23rd and
            // 24th, all inside February.
            var daily = new Recurrence.DailyPattern(new DateTime(2027, 2, 22), 1) { NumberOfOccurrences = 3 };
            Assert.True(exchange.AddOrUpdateEvent(string.Empty, "Daily sync", new DateTime(2027, 2, 22, 8, 30, 0),
                new DateTime(2027, 2, 22, 8, 45, 0), string.Empty, string.Empty, false, daily));

            var manager = new EventManager(new List<CalendarAccessorProfileBase> { mailbox, ListSource("Holidays", "Lists/Holidays") });
            List<ICalendarItem> month = Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month);

            // Both sources are merged into one list. The holiday comes from the list, while
            // planning and the three sync occurrences come from the mailbox.
            Assert.Equal(new[] { "Company holiday 02-15", "Daily sync 02-22", "Daily sync 02-23", "Daily sync 02-24", "Quarterly planning 02-17" }, Titles(month));
            ICalendarItem planning = month.Single(i => i.Title == "Quarterly planning");
            // Exchange items carry calendar type 2 here; the Google test expects 1 and the
            // external list 3.
            Assert.Equal(2, planning.CalendarType);
            Assert.Equal(mailbox.ID.ToString(), planning.CalendarAccessorId);
            Assert.Equal("Room 4", planning.Location);
            Assert.True(month.Where(i => i.Title == "Daily sync").All(i => i.IsRecurrence));

            // The event page reads one appointment back with its series' description.
            ICalendarItem sync = month.First(i => i.Title == "Daily sync");
            // Reading back by an occurrence's id returns the appointment together with its series
            // master's id and recurrence description.
            ExchangeAppointment appointment = exchange.GetAppointment(sync.ID);
            Assert.Equal("Daily sync", appointment.Appointment.Subject);
            Assert.False(string.IsNullOrEmpty(appointment.MasterAppointmentId));
            Assert.False(string.IsNullOrEmpty(appointment.RecurrenceInfo));
        }

        /// <summary>
        /// Builds one row for the Booking entity in the store. Values are inserted unescaped.
        /// </summary>
        private static string Booking(int id, string vehicle, string from, string to)
        {
            return "<Row Entity=\"Booking\"><Field Name=\"BookingId\">" + id + "</Field><Field Name=\"Vehicle\">" + vehicle + "</Field>" +
                "<Field Name=\"From\">" + from + "</Field><Field Name=\"To\">" + to + "</Field></Row>";
        }

        [Fact]
        public void AnExternalListsBookingsAreReadThroughTheBusinessDataCatalogBesideTheLists()
        {
            // The namespace and name must match the Entity in the farm file, and the identifier
            // names its identifier field. Vehicle, From and To map to title, start and end.
            var bookings = new ECTAccessorProfile
            {
                ID = Guid.NewGuid(),
                Title = "Fleet bookings",
                Enabled = true,
                AccessorType = CalendarAccessorType.ExternalContentType,
                ExternalContentTypeNamespace = "http://contoso/fleet",
                ExternalContentTypeName = "Booking",
                ExternalContentTypeIdentifier = "BookingId",
                TitleColumnName = "Vehicle",
                StartDateColumnName = "From",
                EndDateColumnName = "To",
                ViewFields = new List<string> { "Vehicle", "From", "To" },
                StyleRules = new List<CalendarItemStyleRule>()
            };
            var manager = new EventManager(new List<CalendarAccessorProfileBase> { bookings, ListSource("Holidays", "Lists/Holidays") });
            List<ICalendarItem> month = Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month);

            // Van 7 on the 9th and Truck 2 from the 22nd are in February; the April booking is
            // left out.
            Assert.Equal(new[] { "Company holiday 02-15", "Truck 2 02-22", "Van 7 02-09" }, Titles(month));
            ICalendarItem truck = month.Single(i => i.Title == "Truck 2");
            // An external item's id is its identifier field's value as text.
            Assert.Equal("2", truck.ID);
            Assert.Equal(bookings.ID.ToString(), truck.CalendarAccessorId);
            Assert.Equal(3, truck.CalendarType);
            // DateTime equality ignores the kind, so only the clock value counts: the stored
            // 12:00Z end must come back as 12:00 on the 23rd.
            Assert.Equal(new DateTime(2027, 2, 23, 12, 0, 0), DateTime.Parse(truck.EndDate, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void AGoogleCalendarIsReadThroughItsReplacementWithTheServiceAccountsKey()
        {
            // Set only for this test. The finally block clears it rather than restoring any
            // earlier value.
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_STORE", Path.Combine(folder, "google"));
            try
            {
                GoogleAccessorProfile google;
                // The site is disposed once the profile has its ids; the accessor reads the key
                // later by name.
                using (SPSite site = new SPSite(SiteUrl))
                {
                    // The key the settings page uploads into the web's root folder.
                    site.RootWeb.RootFolder.Files.Add("rollup.p12", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fixtures", "google-service-account.p12")));
                    google = new GoogleAccessorProfile
                    {
                        ID = Guid.NewGuid(),
                        Title = "Alice's Google calendar",
                        Enabled = true,
                        AccessorType = CalendarAccessorType.Google,
                        SiteId = site.ID,
                        WebId = WebId,
                        ServiceAccount = "calendar-rollup@elrifen-test.iam.gserviceaccount.com",
                        UserAccount = "alice@contoso.test",
                        CalendarId = "alice@contoso.test",
                        PrivateKey = new P12Key { Name = "rollup.p12", Title = "rollup.p12" },
                        ViewFields = new List<string> { "Title", "Start", "End" },
                        StyleRules = new List<CalendarItemStyleRule>()
                    };
                }
                var calendar = (GoogleAccessor)CalendarAccessorManager.Create().CreateAccessor(google);
                Assert.True(calendar.AddOrUpdateEvent(string.Empty, "Release party", new DateTime(2027, 2, 19, 16, 0, 0), new DateTime(2027, 2, 19, 18, 0, 0),
                    "Roof", string.Empty, false, null));
                // A weekly rule limited to two occurrences from the 3rd yields the 3rd and the
                // 10th, both in February.
                Assert.True(calendar.AddOrUpdateEvent(string.Empty, "Design sync", new DateTime(2027, 2, 3, 11, 0, 0), new DateTime(2027, 2, 3, 11, 30, 0),
                    string.Empty, string.Empty, false, new List<string> { "RRULE:FREQ=WEEKLY;COUNT=2" }));

                var manager = new EventManager(new List<CalendarAccessorProfileBase> { google, ListSource("Holidays", "Lists/Holidays") });
                List<ICalendarItem> month = Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month);

                Assert.Equal(new[] { "Company holiday 02-15", "Design sync 02-03", "Design sync 02-10", "Release party 02-19" }, Titles(month));
                ICalendarItem party = month.Single(i => i.Title == "Release party");
                Assert.Equal(1, party.CalendarType);
                // Location is checked through the accessor's own entry for the item's id.
                Assert.Equal("Roof", calendar.GetEventEntry(party.ID).Location);
                Assert.Equal(new DateTime(2027, 2, 19, 16, 0, 0), DateTime.Parse(party.StartDate, System.Globalization.CultureInfo.InvariantCulture));
                Assert.True(month.Where(i => i.Title == "Design sync").All(i => i.IsRecurrence));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests do not see this store.
                Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_STORE", null);
            }
        }

        [Fact]
        public void TheRestServiceAddsAndDeletesAListsEventsAsTheViewsAskIt()
        {
            SPListAccessorProfile team = ListSource("Team", "Lists/Team");
            // The service takes its source as a JSON string, so the profile is serialized first.
            string source = JsonSerializer<SPListAccessorProfile>.Serialize(team);
            var service = new ElriFen.Calendar.Service.CalendarService();

            // An empty id adds an event. Start and end are passed as text, and false marks it as
            // not all day.
            Assert.True(service.AddOrUpdateEvent(source, CalendarAccessorType.SPList, string.Empty, "Retrospective", "2027-02-26 15:00", "2027-02-26 16:00", false));
            // Deletes Team item 1, Budget review. The farm is opened from a fresh file for each
            // test, so the other tests still see it.
            Assert.True(service.DeleteEvent(source, CalendarAccessorType.SPList, "1"));

            var manager = new EventManager(new List<CalendarAccessorProfileBase> { team });
            List<ICalendarItem> month = Rollup(manager, new DateTime(2027, 2, 12), CalendarViewType.Month);
            Assert.Contains("Retrospective 02-26", Titles(month));
            Assert.DoesNotContain(month, i => i.Title == "Budget review");
            // The end text "16:00" must come back as 16:00, the same clock value as it was
            // written.
            Assert.Equal(new DateTime(2027, 2, 26, 16, 0, 0), DateTime.Parse(month.Single(i => i.Title == "Retrospective").EndDate, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TheCalendarRunsInItsTrialAndIsRefusedAfterIt()
        {
            using (SPSite site = new SPSite(SiteUrl))
            {
                // A freshly opened farm is inside its trial, so verification passes and the
                // licence helper reports a trial.
                Assert.True(ProjectGlobal.VerifyLicense(site.RootWeb));
                LicenseUtilityEx trial = ProjectGlobal.GetLicenseUtil(site.RootWeb);
                Assert.True(trial.TrialLicense);

                // The farm-level licence data for the calendar feature. Saving it is what the next
                // VerifyLicense reads.
                FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(ProjectGlobal.FeatureId);
                // An installation 31 days back lies beyond the trial, so the same web is now
                // refused.
                farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
                farmData.SaveToFarm();

                Assert.False(ProjectGlobal.VerifyLicense(site.RootWeb));
                LicenseUtilityEx expired = ProjectGlobal.GetLicenseUtil(site.RootWeb);
                // After refusal the helper asks for the licence management message and supplies
                // its text.
                Assert.True(expired.ShowLicenseManagementMessage);
                Assert.False(string.IsNullOrEmpty(expired.LicenseManagementMessage));
            }
        }

        /// <summary>
        /// Builds a request to the filter page's handler with a number check of integer type and
        /// the two values as p1 and p2, unencoded. The handler's JSON answer is captured from the
        /// response's writer.
        /// </summary>
        private static string AjaxNumberCheck(string from, string to)
        {
            var output = new StringWriter();
            var context = new HttpContext(new HttpRequest("AjaxHandler.ashx", SiteUrl + "/_layouts/15/ElriFen.Calendar/AjaxHandler.ashx",
                "ct=number&ty=Integer&p1=" + from + "&p2=" + to), new HttpResponse(output));
            new AjaxHandler().ProcessRequest(context);
            return output.ToString();
        }

        [Fact]
        public void TheFilterPagesAjaxHandlerChecksANumberRange()
        {
            // A valid ascending range passes both values and echoes them back in Vals.
            string valid = AjaxNumberCheck("3", "9");
            Assert.Contains("\"VerifiedVal1\":true", valid);
            Assert.Contains("\"VerifiedVal2\":true", valid);
            Assert.Contains("\"Vals\":[\"3\",\"9\"]", valid);

            // A first value above the second fails the first value with the message Larger.
            string reversed = AjaxNumberCheck("12", "5");
            Assert.Contains("\"VerifiedVal1\":false", reversed);
            Assert.Contains("\"ErrMsgVal1\":\"Larger\"", reversed);

            // A non-numeric first value fails the check too.
            Assert.Contains("\"VerifiedVal1\":false", AjaxNumberCheck("abc", "5"));
        }
    }
}
