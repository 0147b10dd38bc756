/*
 * Builds a printable calendar page from query-string values: the view type, the date, which
 * accessors to show and the collapse state. OnLoad reads these values, marks the matching accessor
 * profiles as enabled and filters them, then calls EnsureChildControls so that CreateChildControls
 * can configure the SPBCalendar control from the values already set. Render writes the server
 * markup first. It then writes inline script that defines the client settings and registers the
 * calendar, then per-accessor colour CSS, and finally a RenderCalendar call. OnPreRender adds the
 * external script includes.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using ElriFen.Calendar.WebControls;
using ElriFen.License;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Page that renders one calendar for printing. Nearly all of its state comes from the request,
    /// and nothing is kept between postbacks.
    /// </summary>
    public class PrintDialog : PageBase
    {
        #region Child Control

        protected Panel CalendarPanel;
        protected Label DateLable;
        protected Panel OutterPanel;
        protected SPBCalendar Calendar;
        protected Panel EventBarPanel;
        /// <summary>
        /// Starts as an empty list, so the calendar and the client context still receive a non-null
        /// list when the profile is missing or has no accessors and FilterCalendarAccessor never
        /// runs.
        /// </summary>
        private List<CalendarAccessorProfileBase> availableAccessorProfiles = new List<CalendarAccessorProfileBase>();

        #endregion

        private string result = string.Empty;
        /// <summary>
        /// Assigned inside GenerateContextInfo while GetCalendarContext builds its arguments during
        /// Render, so it is null until then.
        /// </summary>
        private CalendarContext calendarContext;
        /// <summary>
        /// Fixed time value that GetReginalSettingScript formats with the user's time pattern to
        /// produce the beginningTime string.
        /// </summary>
        private static DateTime beginningOfDay = new DateTime(2011, 1, 20);
        private static readonly string ClientSemicolonReplacer = "^_^.,^_^";

        #region Properties

        [Personalizable(PersonalizationScope.Shared)]
        public string ProfileInfo { get; set; }
        [Personalizable(PersonalizationScope.Shared)]
        public string Subject { get; set; }
        public CalendarViewType PrintingViewType { get; set; }
        /// <summary>
        /// Filled in OnLoad from the date parameter, or from the current user's time when that
        /// parameter is absent.
        /// </summary>
        private DateTime ShowingDate { get; set; }
        /// <summary>
        /// Accessor IDs to print, compared as strings against each profile ID.
        /// </summary>
        private string[] ShowingAccessors { get; set; }
        /// <summary>
        /// Stays null when the request carries no collapseStatus parameter; it is passed to the
        /// client serialized.
        /// </summary>
        private string[] CollapseStatus { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Reads the request before child controls exist, because CreateChildControls and
        /// SetDateLable use PrintingViewType and ShowingDate.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            ProjectGlobal.WriteTrace("PrintDialog OnLoad");
            base.OnLoad(e);

            if (Request["viewType"] != null)
            {
                // Enum.Parse throws on a name or number that CalendarViewType does not define, so
                // a bad viewType value fails the request.
                PrintingViewType = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), Request["viewtype"]);
            }
            else
            {
                PrintingViewType = CalendarViewType.Month;
            }
            if (Request["date"] != null)
            {
                // Convert.ToDateTime parses with the current culture and throws on text it cannot
                // read.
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
                // Holds one null entry, so no accessor ID matches it and every accessor ends up
                // disabled when the parameter is missing.
                ShowingAccessors = new string[1];
            }
            if (Request["collapseStatus"] != null)
            {
                CollapseStatus = Request["collapseStatus"].Split(',');
            }
            pageTitle = Request["title"];

            // The base class may already have loaded the profile; it is loaded here only when it
            // has not been.
            if (CalendarProfile == null)
            {
                CalendarProfile = LoadCalendarProfile();
            }

            if (CalendarProfile != null && CalendarProfile.AccessorProfiles.Count > 0)
            {
                // Each accessor is disabled first and re-enabled only if its ID appears in the
                // list. For example, accessors=2,5 against profiles 1, 2 and 3 leaves only 2
                // enabled, and 5 matches nothing.
                foreach (var accessor in CalendarProfile.AccessorProfiles)
                {
                    accessor.Enabled = false;
                    foreach (var showAccessor in ShowingAccessors)
                    {
                        if (accessor.ID.ToString().Equals(showAccessor))
                        {
                            accessor.Enabled = true;
                            break;
                        }
                    }
                }
                // Runs only after the Enabled flags are set, since the filter works on the
                // profile's accessor list.
                FilterCalendarAccessor();
            }

            CalendarPanel.Width = Unit.Pixel(1050);
            SetDateLable();
            // Forces CreateChildControls now, after all request values have been read.
            EnsureChildControls();
        }

        /// <summary>
        /// Configures the markup-declared controls; it depends on ShowingDate and PrintingViewType
        /// having been set in OnLoad.
        /// </summary>
        protected override void CreateChildControls()
        {
            ProjectGlobal.WriteTrace("PrintDialog CreateChildControls");
            CalendarPanel.Style.Add(HtmlTextWriterStyle.Position, "relative");
            OutterPanel.CssClass = "spb-calendarrollup";
            OutterPanel.ID = "OutterPanel";
            Calendar.ID = "SPBCalendar";
            Calendar.DelayLoad = false;
            Calendar.RegionalSettings = RegionalSettings;
            // Passes the date formatted with the current culture, whereas SetDateLable passes it
            // as yyyy-MM-dd.
            Calendar.DateOptions = CalendarUtility.CreateDateOptions(RegionalSettings, (SPCalendarType)RegionalSettings.CalendarType,
                ShowingDate.ToString(CultureInfo.CurrentCulture));
            Calendar.SelectedDate = ShowingDate;
            Calendar.ViewType = PrintingViewType;
            // Loads the profile again for the control, separately from CalendarProfile, whose
            // accessor flags OnLoad changed. Render reads its BasicSetting for colour mixing.
            Calendar.Profile = LoadCalendarProfile();
            Calendar.ServiceUrl = CalendarUtility.GetServiceUrl(SPContext.Current.Web);
            // Uses the filtered list built in OnLoad, not the full accessor list of the profile.
            Calendar.AccessorProfiles = availableAccessorProfiles;
            EventBarPanel.ID = "EventBarPanel";
            EventBarPanel.CssClass = "eventbarContainer";

            string viewID = Request.QueryString["crollupId"];
            // Filter conditions come from a request cookie whose ID is derived from WebPartId.
            Calendar.EventManager.Conditions = CalendarUtility.GetContitionsFromCookie(Page.Request, CalendarUtility.GetFilterCookieID(WebPartId));
        }

        protected override void OnPreRender(EventArgs e)
        {
            ProjectGlobal.WriteTrace("PrintDialog OnPreRender");
            base.OnPreRender(e);
            // Adds the external script includes before rendering, so they are emitted with the
            // page ahead of the inline script written in Render.
            RegisterJavaScript();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ProjectGlobal.WriteTrace("PrintDialog Render");
            // The base markup is written first, so the calendar element exists in the output
            // before the inline script that refers to its ClientID runs.
            base.Render(writer);

            // Without a profile, only the base markup is written: no registration script, colour
            // styles or RenderCalendar call.
            if (CalendarProfile != null)
            {
                ProjectGlobal.WriteTrace("PrintDialog Render this.CalendarProfile != null");
                // Placeholders appear in the order 4, 3, 2, so SPB.SPWebSetting, SPB.resources and
                // SPB.reginalSetting are all assigned before SPB_RegisterCalendarWebPart receives
                // the context object.
                string script = string.Format("<script type=\"text/javascript\">{4};{3};{2};SPB_RegisterCalendarWebPart('{0}',{1});</script>",
                Calendar.ClientID, GetCalendarContext(), GetReginalSettingScript(), GetResourceSettingScript(), GetSPWebContext());

                writer.Write(script);
                // Doubled braces are literal CSS braces in the format string. For accessor ID 7
                // the output has rules such as .ms-acal-item.etb.c7{background-color:
                // <background>;} with border and text colours in the other placeholders.
                string styleTemplate = @".ms-acal-default-hover.c{0}{{background-color: {1}; border: solid 1px {2};}}
                                         .ms-acal-item.etb.c{0}{{background-color: {1};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv, .ms-acal-item.etb.c{0} .ms-acal-mdiv, .ms-acal-item.etb.c{0} .ms-acal-ddiv{{color:{3};}}
                                         .ms-acal-item.etb.c{0} .ms-acal-sdiv a span, .ms-acal-item.etb.c{0} .ms-acal-mdiv a span,.ms-acal-item.etb.c{0} .ms-acal-ddiv a span{{color:{3};}}";
                StringBuilder colorCss = new StringBuilder();

                // Iterates over all of the profile's accessors, not just the filtered ones.
                // Accessors whose mixed colour is null get no rules.
                foreach (var accessorProfile in CalendarProfile.AccessorProfiles)
                {
                    ColorScheme mixinColor = accessorProfile.MixinBasicSettingColor(Calendar.Profile.BasicSetting);
                    if (mixinColor != null)
                    {
                        colorCss.AppendFormat(styleTemplate, accessorProfile.ID.ToString(), mixinColor.BackgroundColor,
                            mixinColor.BorderColor, mixinColor.FrontColor);
                    }
                }
                writer.Write(string.Format("<style type=\"text/css\">{0}</style>", colorCss.ToString()));
                // Emitted after the registration script and the styles, so the calendar is drawn
                // once its settings and colours are in place.
                writer.Write("<script type='text/javascript'>RenderCalendar(true,true);</script>", true);
            }
            ProjectGlobal.WriteTrace("PrintDialog Render end");
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Each include is registered only if its key is not yet registered. Includes are emitted
        /// in registration order, so jQuery comes before the other three scripts.
        /// </summary>
        private void RegisterJavaScript()
        {
            Type type = GetType();
            string key = "jQueryScript";
            string url = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            // The jQuery include keeps its plain URL, while each of the other three URLs goes
            // through AddVersionSuffix before registration.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(Page.GetType(), key))
            {
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
            // Tooltip            
            key = "tooltip.js";
            url = "/_layouts/15/ElriFen.Calendar/tooltip.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            key = "elrifen.js";
            url = "/_layouts/15/ElriFen.Calendar/elrifen.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            key = "CalendarWebPartScript";
            url = "/_layouts/15/ElriFen.Calendar/calendarwebpart.js";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }
        }

        /// <summary>
        /// Builds date options from the yyyy-MM-dd form of ShowingDate and shows the third element
        /// of the navigator info for the print view type.
        /// </summary>
        private void SetDateLable()
        {
            DateOptions options = CalendarUtility.CreateDateOptions(RegionalSettings, (SPCalendarType)RegionalSettings.CalendarType, ShowingDate.ToString("yyyy-MM-dd"));

            string[] navigatorInfo = CalendarUtility.GenerateCalendarNavigatorInfo(RegionalSettings, options, PrintingViewType, ShowingDate.ToString("yyyy-MM-dd"));
            DateLable.Text = navigatorInfo[2];
        }

        private string GetSPWebContext()
        {
            // The web URL is inserted between single quotes without escaping.
            return string.Format("SPB.SPWebSetting = {{webUrl: '{0}'}}", SPContext.Current.Web.Url);
        }

        /// <summary>
        /// Builds a JavaScript object literal. The null arguments format as empty strings, so
        /// toolbarID, creationmark and creatorContainer come out as ''. GenerateContextInfo runs
        /// while these arguments are evaluated.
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
                                     collapseStatus:{10}}}", null,
                                                             Calendar.ClientID,
                                                             GenerateContextInfo(),
                                                             null,
                                                             UniqueID,
                                                             null,
                                                             ID,
                                                             JsonSerializer<BasicSettingProfile>.Serialize(CalendarProfile.BasicSetting),
                                                             ShowingDate.ToString("yyyy-MM-dd"),
                                                             ((Int32)PrintingViewType).ToString("d"),
                                                             JsonSerializer<string[]>.Serialize(CollapseStatus));
        }

        /// <summary>
        /// Work-day hours are the regional minute values divided by 60 with integer division. For
        /// example, 480 gives 8 and 1050 gives 17, because the remainder is dropped.
        /// </summary>
        private object GetReginalSettingScript()
        {

            return string.Format(@"SPB.reginalSetting = {{beginningTime: '{0}', 
                                                                                         am: '{1}',
                                                                                         pm: '{2}',
                                                                                         workDayStartHour:{3},
                                                                                         workDayEndHour:{4}}}", Calendar.DateOptions.GetTimeStringFromPattern(beginningOfDay, RegionalSettings.Time24).ToLower(),
                                                                                                                RegionalSettings.AM,
                                                                                                                RegionalSettings.PM,
                                                                                                                (RegionalSettings.WorkDayStartHour / 60), (RegionalSettings.WorkDayEndHour / 60));
        }

        /// <summary>
        /// Sixteen resource texts fill placeholders 0 to 15 in the order listed, and the template
        /// goes through JsFormat, not string.Format.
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
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevMonthText), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextWeekText), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevWeekText), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlNextDayText), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlPrevDayText), ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemSingle),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewMoreItemMulti),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewCollapseText),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewLoadingCalendarNotify),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceExceptionEventTitle),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarToolBarControlRecurrenceEventTitle),
                ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewRequiredFieldErrorText)
                );
        }

        /// <summary>
        /// Builds the client context from the filtered accessors and the control profile's basic
        /// setting, sets each accessor's event permissions against the current web, and returns the
        /// context serialized as JSON.
        /// </summary>
        private string GenerateContextInfo()
        {
            SPSite site = SPContext.Current.Site;
            calendarContext = new CalendarContext();
            calendarContext.ID = ClientID;
            calendarContext.AccessorProfiles = availableAccessorProfiles;
            calendarContext.MixinBasicSetting(Calendar.Profile.BasicSetting);
            calendarContext.SetAccessorEventPermission(SPContext.Current.Web);
            calendarContext.ServiceUrl = CalendarUtility.GetServiceUrl(SPContext.Current.Web);
            return JsonSerializer<CalendarContext>.Serialize(calendarContext);
        }

        private void FilterCalendarAccessor()
        {
            // Replaces the initial empty list; it is called only when the profile has at least one
            // accessor.
            availableAccessorProfiles = CalendarUtility.GetAvailableCalendarAccessorProfiles(CalendarProfile.AccessorProfiles);
        }
        #endregion
    }
}
