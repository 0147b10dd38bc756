/*
 * Turns a calendar view into a PDF download instead of an HTML page. OnLoad reads the view type,
 * date, accessor IDs, collapse state and width from the request and enables only the matching
 * accessor profiles, and CreateChildControls then sets up the calendar control from that state.
 * Render writes the page's markup into memory, appends client scripts and per-accessor color
 * styles, and rewrites image paths to physical folders. A separate STA thread loads that markup
 * into an off-screen browser, waits for client rendering to finish and draws it to a bitmap. The
 * bitmap is placed on a single PDF page sized to the capture, streamed to the response as an
 * attachment, and the response is ended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Calendar.WebControls;
using System.Web.UI.HtmlControls;
using System.Threading;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using ElriFen.Calendar.Model;
using PdfSharp.Pdf.IO;
namespace ElriFen.Calendar
{
    /// <summary>
    /// Page that exports the calendar view as a PDF document
    /// </summary>
    public class ExportPdf : PageBase
    {
        /// <summary>
        /// Accessor profiles given to the calendar control and to the client context; it stays
        /// empty unless OnLoad finds a profile with at least one accessor profile and replaces it
        /// through FilterCalendarAccessor.
        /// </summary>
        List<CalendarAccessorProfileBase> availableAccessorProfiles = new List<CalendarAccessorProfileBase>();

        /// <summary>
        /// Filled by GenerateContextInfo during Render and serialized into the client script.
        /// </summary>
        CalendarContext calendarContext;

        /// <summary>
        /// Controls bound from the page markup; OnLoad already uses CalendarPanel and DateLable, so
        /// they must exist before it runs.
        /// </summary>
        protected HtmlForm formExportPdf;
        protected System.Web.UI.WebControls.Panel CalendarPanel;
        protected System.Web.UI.WebControls.Label DateLable;
        protected System.Web.UI.WebControls.Panel OutterPanel;
        protected SPBCalendar Calendar;
        protected System.Web.UI.WebControls.Panel EventBarPanel;

        /// <summary>
        /// Rebuilt on every read, so each access reads every style file again from disk or from the
        /// site.
        /// </summary>
        protected string CurrentPageStyle
        {
            get
            {
                return makePageStyle();
            }
        }

        /// <summary>
        /// Joins the add-in's two style sheets with either the site's themed core styles or one
        /// COREV15.CSS from the hive, in that order.
        /// </summary>
        private string makePageStyle()
        {
            string pageStyle = "";
            string[] arrCssPathes = new string[]
            {
                "calendartoolbar.css",
                "calendarpublishportal.css"
            };
            foreach (String cssFile in arrCssPathes)
            {
                // A missing file here makes File.ReadAllText throw, so the whole property read
                // fails.
                string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\layouts\\ElriFen.Calendar\\" + cssFile;
                string css = File.ReadAllText(filePath);
                pageStyle += css;
            }

            // When the web has a themed CSS folder, styles come from that folder in the top-level
            // web, and the hive fallback is skipped.
            if (SPContext.Current.Web.ThemedCssFolderUrl != null)
            {
                SPFileCollection spFileColls = GetRootWeb(SPContext.Current.Web).GetFolder(SPContext.Current.Web.ThemedCssFolderUrl).Files;
                foreach (SPFile file in spFileColls)
                {
                    // Names are lower-cased first, so the match ignores case; every matching file
                    // is appended in the order the collection returns it.
                    if (file.Name.ToLower().Contains("calendarv") || file.Name.ToLower().Contains("corev"))
                    {
                        StreamReader reader = new StreamReader(file.OpenBinaryStream());
                        pageStyle += reader.ReadToEnd();
                    }
                }
            }
            else
            {
                // Locale folders are tried in a fixed order and only the first existing
                // COREV15.CSS is appended; if none exists, only the add-in styles are returned.
                if (File.Exists(SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1033\\STYLES\\COREV15.CSS"))
                {
                    string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1033\\STYLES\\COREV15.CSS";
                    string css = File.ReadAllText(filePath);
                    pageStyle += css;
                }
                else if (File.Exists(SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1031\\STYLES\\COREV15.CSS"))
                {
                    string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1031\\STYLES\\COREV15.CSS";
                    string css = File.ReadAllText(filePath);
                    pageStyle += css;
                }
                else if (File.Exists(SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1041\\STYLES\\COREV15.CSS"))
                {
                    string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\1041\\STYLES\\COREV15.CSS";
                    string css = File.ReadAllText(filePath);
                    pageStyle += css;
                }
                else if (File.Exists(SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\2052\\STYLES\\COREV15.CSS"))
                {
                    string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\Layouts\\2052\\STYLES\\COREV15.CSS";
                    string css = File.ReadAllText(filePath);
                    pageStyle += css;
                }
            }
            return pageStyle;
        }
        /// <summary>
        /// Walks ParentWeb upward one level per call until a web without a parent is reached, and
        /// returns that top-level web.
        /// </summary>
        private SPWeb GetRootWeb(SPWeb sPWeb)
        {
            if (sPWeb.ParentWeb == null)
                return sPWeb;
            return GetRootWeb(sPWeb.ParentWeb);
        }

        /// <summary>
        /// Like CurrentPageStyle, rebuilt and read from disk on every access.
        /// </summary>
        public string CurrentPageJavascript
        {
            get
            {
                return makePageJavascript();
            }
        }

        /// <summary>
        /// Concatenates the add-in scripts in array order, so that order is the order they appear
        /// in the returned text; a missing file throws.
        /// </summary>
        private string makePageJavascript()
        {
            string pageJavascript = "";
            string[] arrScriptPathes = new string[]
            {
                "jquery-1.9.1.min.js",
                "tooltip.js",
                "elrifen.js",
                "calendarwebpart.js",
                "calendartoolbar.js",
                "jquery.json-2.4.js",
                "datepicker.js",
                "calendar.js",
                "calendar-agendaview.js",
                "calendar-monthview.js",
                "calendar-weekview.js",
                "calendar-dayview.js",
                "spbcalendareventditor.js",
                "calendar-filter.js"
            };
            foreach (String scriptFile in arrScriptPathes)
            {
                string filePath = SPUtility.GetGenericSetupPath("TEMPLATE") + "\\layouts\\ElriFen.Calendar\\" + scriptFile;
                string script = File.ReadAllText(filePath);
                pageJavascript += script;
            }
            return pageJavascript;
        }

        [Personalizable(PersonalizationScope.Shared)]
        public string ProfileInfo { get; set; }
        [Personalizable(PersonalizationScope.Shared)]
        public string Subject { get; set; }

        /// <summary>
        /// Set in OnLoad from the viewtype request value, with Month when none is given.
        /// </summary>
        public CalendarViewType PrintingViewType { get; set; }

        private DateTime ShowingDate { get; set; }
        /// <summary>
        /// IDs of accessor profiles to enable, compared as strings with each profile's ID.
        /// </summary>
        private string[] ShowingAccessors { get; set; }

        /// <summary>
        /// Stays null when the request has no collapseStatus value; passed to the client as JSON.
        /// </summary>
        private string[] CollapseStatus { get; set; }

        /// <summary>
        /// Reads request values before anything else because CreateChildControls, called at the end
        /// through EnsureChildControls, builds the calendar from them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Request["viewType"] != null)
            {
                // Enum.Parse accepts a member name or a number; a name that matches no member
                // throws.
                PrintingViewType = (CalendarViewType)(Enum.Parse(typeof(CalendarViewType), Request["viewtype"]));
            }
            else
            {
                PrintingViewType = CalendarViewType.Month;
            }

            if (Request["date"] != null)
            {
                // Parsed with the current culture; a value it cannot read throws FormatException.
                ShowingDate = Convert.ToDateTime(Request["date"]);
            }
            else
            {
                ShowingDate = DateTimeUtility.CurrentUserNow;
            }

            if (Request["accessors"] != null)
            {
                ShowingAccessors = Request["accessors"].Split(',');
            }
            else
            {
                // A one-element array holding null, so no profile ID matches and every accessor
                // profile ends up disabled.
                ShowingAccessors = new string[1];
            }

            if (Request["collapseStatus"] != null)
            {
                CollapseStatus = Request["collapseStatus"].Split(',');
            }
            pageTitle = Request["title"];
            
            // Loaded only if the base page has not already provided a profile.
            if (CalendarProfile == null)
            {
                CalendarProfile = LoadCalendarProfile();
            }
            if (CalendarProfile != null && CalendarProfile.AccessorProfiles.Count > 0)
            {
                // Every profile is disabled first, then enabled on an exact string match; with
                // accessors "3,7", only profiles whose ID prints as "3" or "7" stay enabled.
                foreach (CalendarAccessorProfileBase ap in CalendarProfile.AccessorProfiles)
                {
                    ap.Enabled = false;
                    foreach (string accessorId in ShowingAccessors)
                    {
                        if (ap.ID.ToString().Equals(accessorId))
                        {
                            ap.Enabled = true;
                            break;
                        }
                    }
                }
                FilterCalendarAccessor();
            }
            // Width in pixels; a value int.Parse cannot read throws.
            if (!string.IsNullOrEmpty(Request.QueryString["webpartWidth"]))
            {
                CalendarPanel.Width = int.Parse(Request.QueryString["webpartWidth"]);
            }
            SetDateLable();
            // Called after every field above is set, so CreateChildControls sees the final date,
            // view type and accessor list.
            this.EnsureChildControls();
        }

        /// <summary>
        /// Sets up the calendar control for a non-delayed, single render of the chosen date and
        /// view.
        /// </summary>
        protected override void CreateChildControls()
        {
            CalendarPanel.Style.Add(HtmlTextWriterStyle.Position, "relative");
            OutterPanel.CssClass = "spb-calendarrollup";
            Calendar.ID = "SPBCalendar";
            Calendar.DelayLoad = false;
            Calendar.RegionalSettings = RegionalSettings;
            Calendar.DateOptions = CalendarUtility.CreateDateOptions(RegionalSettings,
                (Microsoft.SharePoint.SPCalendarType)RegionalSettings.CalendarType, ShowingDate.ToString(CultureInfo.CurrentCulture));
            Calendar.SelectedDate = ShowingDate;
            Calendar.ViewType = PrintingViewType;
            // Loads the profile again for the control; Render takes the basic setting for color
            // schemes from this copy.
            Calendar.Profile = LoadCalendarProfile();
            Calendar.ServiceUrl = CalendarUtility.GetServiceUrl(SPContext.Current.Web);
            Calendar.AccessorProfiles = availableAccessorProfiles;
            EventBarPanel.ID = "EventBarPanel";
            EventBarPanel.CssClass = "eventbarContainer";
            // Filter conditions come from a cookie whose ID is derived from WebPartId.
            Calendar.EventManager.Conditions = CalendarUtility.GetContitionsFromCookie(Page.Request, CalendarUtility.GetFilterCookieID(WebPartId));

        }

        /// <summary>
        /// Registers script includes here so they are already part of the markup that Render
        /// captures.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterJavaScript();

        }

        /// <summary>
        /// Replaces the writer with one backed by a StringBuilder, so the page markup is collected
        /// in memory and never sent to the client as HTML.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            writer = new HtmlTextWriter(sw);
            base.Render(writer);
            String refreshScript = "";
            // Without a calendar profile, the markup is captured with no client scripts or color
            // styles.
            if (CalendarProfile != null)
            {
                // The statements run in the order web setting, resources, regional settings, then
                // registration of the calendar by its client ID.
                refreshScript = string.Format(@"<script type=""text/javascript"">{4};{3};{2};SPB_RegisterCalendarWebPart('{0}',{1});</script>",
                        Calendar.ClientID,
                        GetCalendarContext(),
                        GetReginalSettingScript(),
                        GetResourceSettingScript(),
                        GetSPWebContext()
                        );
                writer.Write(refreshScript);

                // Doubled braces are literal braces for AppendFormat; for an accessor whose ID is
                // 5, the selectors read like ".ms-acal-item.etb.c5" with its background, border
                // and text colors.
                string colorSchemeTemplate = @".ms-acal-default-hover.c{0}{{background-color: {1}; border: solid 1px {2};}}
                                         .ms-acal-item.etb.c{0}{{background-color: {1};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv, .ms-acal-item.etb.c{0} .ms-acal-mdiv, .ms-acal-item.etb.c{0} .ms-acal-ddiv{{color:{3};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv a span, .ms-acal-item.etb.c{0} .ms-acal-mdiv a span,.ms-acal-item.etb.c{0} .ms-acal-ddiv a span{{color:{3};}}";
                StringBuilder sbColorScheme = new StringBuilder();
                foreach (CalendarAccessorProfileBase cap in CalendarProfile.AccessorProfiles)
                {
                    // Accessors that yield no color scheme get no style rules.
                    ColorScheme colorScheme = cap.MixinBasicSettingColor(Calendar.Profile.BasicSetting);
                    if (colorScheme != null)
                    {
                        sbColorScheme.AppendFormat(colorSchemeTemplate,
                        cap.ID.ToString(),
                        colorScheme.BackgroundColor,
                        colorScheme.BorderColor,
                        colorScheme.FrontColor);
                    }
                }

                writer.Write(string.Format("<style type=\"text/css\">{0}</style>",
                    sbColorScheme.ToString()));
                writer.Write(@"<script type='text/javascript'>RenderCalendar(true,false);</script>", true);
            }
            string html = sb.ToString();
            // Image paths are rewritten to physical folders under the TEMPLATE path because the
            // capture loads markup from a string, not from the server, so site-relative image
            // paths would not resolve there. The more specific ElriFen.Calendar prefix must be
            // replaced first, or the general rule would map it to the wrong folder.
            while (html.Contains("/_layouts/15/images/ElriFen.Calendar/"))
            {
                // Replace changes every occurrence at once, so the loop body runs once; each
                // backslash of the physical path is written doubled.
                html = html.Replace("/_layouts/15/images/ElriFen.Calendar/", (SPUtility.GetGenericSetupPath("TEMPLATE") + "\\images\\ElriFen.Calendar\\").Replace("\\", "\\\\"));
            }
            while (html.Contains("/_layouts/15/images/"))
            {
                html = html.Replace("/_layouts/15/images/", (SPUtility.GetGenericSetupPath("TEMPLATE") + "\\images\\").Replace("\\", "\\\\"));
            }

            // Builds the PDF and ends the response, so nothing after this point in the page
            // lifecycle writes output.
            CreatePdfByPdfSharp(html);
        }

        /// <summary>
        /// Adds client script includes once per key; every one except jQuery gets a version suffix
        /// appended to its URL.
        /// </summary>
        private void RegisterJavaScript()
        {

            Type type = base.GetType();
            String scriptKey = "jQueryScript";
            String scriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(Page.GetType(), scriptKey))
            {
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }
            scriptKey = "tooltip.js";

            scriptUrl = "/_layouts/15/ElriFen.Calendar/tooltip.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                // The suffix is added only when the include is about to be registered.
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }
            scriptKey = "elrifen.js";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/elrifen.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }

            scriptKey = "CalendarWebPartScript";
            scriptUrl = "/_layouts/15/ElriFen.Calendar/calendarwebpart.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                scriptUrl = ProjectGlobal.AddVersionSuffix(scriptUrl);
                Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }

        }

        /// <summary>
        /// Shows the period heading for the chosen date and view, built from the date in yyyy-MM-dd
        /// form.
        /// </summary>
        private void SetDateLable()
        {
            Microsoft.SharePoint.Utilities.DateOptions dateOptions = CalendarUtility.CreateDateOptions(RegionalSettings,
                (Microsoft.SharePoint.SPCalendarType)RegionalSettings.CalendarType, ShowingDate.ToString("yyyy-MM-dd"));
            string[] arrTimePeriodDesc = CalendarUtility.GenerateCalendarNavigatorInfo(
                RegionalSettings,
                dateOptions,
                PrintingViewType,
                ShowingDate.ToString("yyyy-MM-dd"));
            // Uses the third entry of the navigator info as the label text.
            DateLable.Text = arrTimePeriodDesc[2];
        }

        /// <summary>
        /// Inserts the web URL between single quotes as it stands.
        /// </summary>
        private string GetSPWebContext()
        {
            return string.Format("SPB.SPWebSetting = {{webUrl: '{0}'}}", SPContext.Current.Web.Url);
        }

        /// <summary>
        /// Builds the client object literal for a printing render; the null arguments print as
        /// empty strings, and the view type is written as the enum's number rather than its name.
        /// </summary>
        private string GetCalendarContext()
        {
            return string.Format(@"{{isPrinting:true,
                                     toolbarID:'{0}',
                                     calendarViewID:'{1}',
                                     context:{2},
                                     creationmark:'{3}_Container',
                                     delayLoad: false,
                                     webpartUniqueID:'{4}',
                                     creatorContainer:'{5}',
                                     webPartID:'{6}',
                                     basicSetting:{7},
                                     calendarCurrentDate:'{8}',
                                     printingViewType:{9},
                                     collapseStatus:{10}}}",
                null,
                Calendar.ClientID,
                GenerateContextInfo(),
                null,
                UniqueID,
                null,
                ID,
                JsonSerializer<BasicSettingProfile>.Serialize(CalendarProfile.BasicSetting),
                ShowingDate.ToString("yyyy-MM-dd"),
                PrintingViewType.ToString("d"),
                JsonSerializer<string[]>.Serialize(CollapseStatus));
        }

        /// <summary>
        /// Work-day hours arrive in minutes and are divided by 60 with integer division, so 480
        /// becomes 8 and 510 also becomes 8.
        /// </summary>
        private object GetReginalSettingScript()
        {
            return string.Format(@"SPB.reginalSetting = {{beginningTime: '{0}', 
                                                                                         am: '{1}',
                                                                                         pm: '{2}',
                                                                                         workDayStartHour:{3},
                                                                                         workDayEndHour:{4}}}",
                                                                                         Calendar.DateOptions.GetTimeStringFromPattern(beginningOfDay, RegionalSettings.Time24).ToLower(),
                                                                                         RegionalSettings.AM,
                                                                                         RegionalSettings.PM,
                                                                                         RegionalSettings.WorkDayStartHour / 60,
                                                                                         RegionalSettings.WorkDayEndHour / 60);
        }

        /// <summary>
        /// Sixteen placeholders are filled by the sixteen localized texts in the same order.
        /// </summary>
        private object GetResourceSettingScript()
        {
            return CalendarFilterSettingPage.JsFormat(@"SPB.resources = {{allDayEventFrom: '{0}',
                                                                          allDayEventTo: '{1}',
                                                                          nextMonthText:'{2}',
                                                                          preMonthText:'{3}',
                                                                          nextWeekText:'{4}',
                                                                          preWeekText:'{5}',
                                                                          nextDayText:'{6}',
                                                                          preDayText:'{7}',
                                                                          moreItemSingle:'{8}',
                                                                          moreItemMulti:'{9}',
                                                                          collapseText:'{10}',
                                                                          loadingCalendarNotity:'{11}',
                                                                          deleteEventConfirm:'{12}',
                                                                          recurrenceExceTitle:'{13}',
                                                                          recurrenceTitle:'{14}',
                                                                          requiredField:'{15}'}}",
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAllDayEventFrom),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewAllDayEventTo),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextMonthText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevMonthText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextWeekText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevWeekText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextDayText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevDayText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemSingle),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemMulti),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewCollapseText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewLoadingCalendarNotify),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceExceptionEventTitle),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceEventTitle),
                                                                         ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText));
        }
       
        /// <summary>
        /// Stores a new context in calendarContext as a side effect before returning it as JSON.
        /// </summary>
        private string GenerateContextInfo()
        {
            calendarContext = new CalendarContext();
            calendarContext.ID = ClientID;
            calendarContext.AccessorProfiles = availableAccessorProfiles;
            calendarContext.MixinBasicSetting(Calendar.Profile.BasicSetting);
            calendarContext.SetAccessorEventPermission(SPContext.Current.Web);
            calendarContext.ServiceUrl = CalendarUtility.GetServiceUrl(SPContext.Current.Web);
            return JsonSerializer<CalendarContext>.Serialize(calendarContext);
        }      

        /// <summary>
        /// Replaces the whole list with the profiles CalendarUtility returns for the loaded
        /// profile.
        /// </summary>
        private void FilterCalendarAccessor()
        {
            availableAccessorProfiles = CalendarUtility.GetAvailableCalendarAccessorProfiles(CalendarProfile.AccessorProfiles);
        }


        /// <summary>
        /// Written by the capture thread and read by the request thread only after that thread has
        /// ended.
        /// </summary>
        private int scrollWidth;
        private int scrollHeight;
        private String result = string.Empty;
        /// <summary>
        /// Stays null when the capture times out or the document never loads.
        /// </summary>
        Bitmap bitmap;
        /// <summary>
        /// Only its time of day, midnight, is used, as the start time shown in the regional
        /// settings script.
        /// </summary>
        private static DateTime beginningOfDay = new DateTime(2011, 1, 20);
        /// <summary>
        /// Upper bound in pixels for both capture width and capture height.
        /// </summary>
        private int maxHeight = 19000;
        private static readonly string ClientSemicolonReplacer = "^_^.,^_^";



        /// <summary>
        /// Runs on the STA thread started by CreatePdfByPdfSharp; the parameter is an object
        /// because ParameterizedThreadStart passes one.
        /// </summary>
        public void ConvertHtmlToImage(object html)
        {
            using (WebBrowserEx webBrowser = new WebBrowserEx())
            {
                // With scroll bars off, none are drawn into the bitmap.
                webBrowser.ScrollBarsEnabled = false;
                // Suppressing script errors keeps error dialogs from stopping the wait loop below.
                webBrowser.ScriptErrorsSuppressed = true;
                webBrowser.DocumentText = html.ToString();
                if (webBrowser.Document != null)
                {
                    // Spins the message loop until the document is loaded and the page's own
                    // script has set the "render" attribute of the outer panel to "finsh"; if that
                    // attribute is not set within a minute (a script error or a failed load), the
                    // capture is given up and bitmap stays null.
                    DateTime renderDeadline = DateTime.Now.AddMinutes(1);
                    while (webBrowser.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete || webBrowser.Document.GetElementById(OutterPanel.ClientID) == null || webBrowser.Document.GetElementById(OutterPanel.ClientID).GetAttribute("render") != "finsh")
                    {
                        if (DateTime.Now > renderDeadline)
                            return;
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // The calendar panel's scroll width plus 10 and the body's scroll height plus
                    // 70 are each capped at maxHeight; 800 and 1200 give a 810 by 1270 capture,
                    // while a 25000-pixel body gives a height of 19000.
                    int documentWidth = (int.Parse(webBrowser.Document.GetElementById(CalendarPanel.ClientID).GetAttribute("scrollWidth"))) + 10;
                    scrollWidth = documentWidth < maxHeight ? documentWidth : maxHeight;
                    scrollHeight = int.Parse(webBrowser.Document.Body.GetAttribute("scrollHeight")) + 70 < maxHeight ? int.Parse(webBrowser.Document.Body.GetAttribute("scrollHeight")) + 70 : maxHeight;
                    System.Drawing.Rectangle bounds = new Rectangle(Point.Empty, new Size(scrollWidth, scrollHeight));
                    // The browser is resized to the capture size before drawing, so the whole area
                    // is laid out in the bitmap.
                    webBrowser.Size = new Size(scrollWidth, scrollHeight);
                    bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
                    webBrowser.DrawToBitmap(bitmap, bounds);
                }
            }
        }

        // PDFsharp 6 (the served build) takes images from a stream, not from a GDI+ image.
        private static MemoryStream PngOf(Bitmap image)
        {
            // The position is reset to the start so XImage.FromStream reads the PNG from its first
            // byte.
            MemoryStream png = new MemoryStream();
            image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            return png;
        }

        /// <summary>
        /// Captures the markup as an image on a worker thread, then wraps it in a one-page PDF and
        /// sends it.
        /// </summary>
        private void CreatePdfByPdfSharp(string html)
        {
            PdfDocument document = null;
            PdfPage page = null;
            MemoryStream stream = null;
            try
            {
                //This small snip of code is there for making to run 
                // ConvertHtmlToImage function work properly with asynchrous call 
                Thread captureThread = new Thread(new ParameterizedThreadStart(ConvertHtmlToImage));
                // The browser control needs a single-threaded apartment, which the request thread
                // may not provide.
                captureThread.SetApartmentState(ApartmentState.STA);
                captureThread.Start(html);
                // The request thread checks every 100 ms and stays blocked until the capture ends,
                // which can take about a minute when rendering never finishes.
                while (captureThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                using (document = new PdfDocument())
                {
                    page = new PdfPage();
                    using (stream = new MemoryStream())
                    {
                        // Only title and subject carry values; the other metadata fields are set
                        // to empty.
                        document.Info.Author = "";
                        document.Info.Creator = "";
                        document.Info.Title = this.WebPartName;
                        document.Info.Subject = "Calendar Rollup";
                        document.Info.Keywords = "";
                        // The page adds 25 and 20 pixels of margin and converts from 1/96 inch to
                        // points; a 810 by 1270 capture gives a page of 626.25 by 971.25 points.
                        page.Width = XUnit.FromPresentation(scrollWidth + 25);
                        page.Height = XUnit.FromPresentation(scrollHeight + 20);
                        document.Pages.Add(page);
                        // Draws on the single page just added.
                        XGraphics gfx = XGraphics.FromPdfPage(document.Pages[0]);

                        using (MemoryStream png = PngOf(bitmap))
                        using (XImage xImage = XImage.FromStream(png))
                        {

                            // Drawn at 96 pixels an inch, as the page is sized; PDFsharp 6 takes a PNG without a resolution as 72.
                            gfx.DrawImage(xImage, 7, 10, XUnit.FromPresentation(scrollWidth).Point, XUnit.FromPresentation(scrollHeight).Point);
                           
                            // Saving with false leaves the stream open, so ViewPdf can still read
                            // it.
                            document.Save(stream, false);
                            ViewPdf(stream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null bitmap after a timed-out capture, is only traced;
                // the response is still ended below, with no PDF written if the failure happened
                // before ViewPdf.
                ProjectGlobal.WriteTrace(ex);
            }
            finally
            {
                // The field keeps its reference after disposal; each request uses its own page
                // instance.
                if (bitmap != null)
                    bitmap.Dispose();

            }

            // Ends the response after the PDF bytes, or with no body if the export failed.
            Response.OutputStream.Close();
            Response.End();
            Response.Close();
        }

        /// <summary>
        /// Clears any buffered output and sends the stream as a file attachment, with
        /// Content-Length taken from the stream length.
        /// </summary>
        private void ViewPdf(Stream pdfStream)
        {
            Response.Clear();                                                          // Setting header information  
            Response.AddHeader("Content-Disposition", "attachment;FileName=calendarView.pdf");     // Setting file name for the PDF file  
            Response.AddHeader("Content-Length", pdfStream.Length.ToString());     // Setting the size of pdf   
            Response.ContentType = "application/pdf";                                 // File content type will be pdf  

            long size = pdfStream.Length;  //文件长度   
            int bufferSize = 1024 * 10;//缓冲区长度   
            byte[] fileContent = new byte[bufferSize];
            // A stream shorter than the buffer is read in one chunk of its own length.
            if (bufferSize > size)
            {
                bufferSize = System.Convert.ToInt32(size);
            }
            long readPosition = 0;//读取位置   

            bool finished = false;
            while (!finished)
            {
                // The last chunk is cut to the bytes that remain; for 25000 bytes, chunks of
                // 10240, 10240 and 4520 are written, and an empty stream writes one empty chunk.
                if (readPosition + bufferSize >= size)
                {
                    bufferSize = System.Convert.ToInt32(size - readPosition);
                    finished = true;

                }
                fileContent = new byte[bufferSize];
                pdfStream.Position = readPosition;
                pdfStream.Read(fileContent, 0, bufferSize);//从指定位置开始读取字节   
                Response.BinaryWrite(fileContent);//将字节文件写入页面   
                // Flushing after each chunk sends it to the client instead of holding the whole
                // file in the response buffer.
                Response.OutputStream.Flush();
                readPosition += bufferSize;//设置读取位置   
            }

        }




    }


}
