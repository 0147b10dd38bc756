using System;
using System.Drawing;
using System.Globalization;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Base of the web part's settings pages (_layouts/15/ElriFen.Calendar/*SettingPage.aspx?crollupId=&amp;crollupUrl=):
    /// the links between them, the source being edited (query string accessorId; none for a new one), the view state
    /// keys of the profile kept between postbacks, and the colours derived from a source's colour.
    /// </summary>
    public class SettingPageBase : PageBase
    {
        /// <summary>{0} web URL, {1} project folder, {2} page, {3}={4} web part id, {5}={6} web part page URL.</summary>
        public static readonly string PageUrlFormat = "{0}/_layouts/15/{1}/{2}?{3}={4}&{5}={6}";

        protected static readonly string CalendarProfileViewStateKey = "ElriFen.Calendar.CalendarProfile";

        protected static readonly string CalendarAccessorViewStateKey = "ElriFen.Calendar.CalendarAccessor";

        /// <summary>The id of the source the page edits.</summary>
        protected Guid CurrentCalendarAccessorId { get; set; }

        /// <summary>True when the page adds a source: the query string names none.</summary>
        protected bool IsNewCalendar
        {
            get { return string.IsNullOrEmpty(Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]); }
        }

        protected string SelectColumnText
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_SelectColumn"); }
        }

        /// <summary>The URL of another settings page of the same web part.</summary>
        protected string BuildRedirectPageUrl(string pageName)
        {
            return string.Format(PageUrlFormat, Web.Url, ProjectGlobal.ProjectName, pageName,
                ProjectGlobal.WebPartIdKey, WebPartId, ProjectGlobal.WebPartUrlKey, SPHttpUtility.UrlKeyValueEncode(WebPartUrl));
        }

        /// <summary>Goes to another settings page (a page name) or to a URL, and ends the response.</summary>
        protected void Redirect(string pageNameOrUrl)
        {
            bool isPageName = pageNameOrUrl.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) && pageNameOrUrl.IndexOf('/') < 0;
            Response.Redirect(isPageName ? BuildRedirectPageUrl(pageNameOrUrl) : pageNameOrUrl);
        }

        protected static string GetCalendarSettingPageName(CalendarAccessorType accessorType)
        {
            switch (accessorType)
            {
                case CalendarAccessorType.Exchange:
                    return ExchangeCalendarSettingPage.PageName;
                case CalendarAccessorType.Google:
                    return GoogleCalendarSettingPage.PageName;
                case CalendarAccessorType.ExternalContentType:
                    return ECTCalendarSettingPage.PageName;
                default:
                    return SPListCalendarSettingPage.PageName;
            }
        }

        /// <summary>The border of an event: its colour a quarter darker ("#RRGGBB").</summary>
        protected string GenerateBorderColor(string color)
        {
            Color c = Parse(color);
            return ToHex(Color.FromArgb(c.R * 3 / 4, c.G * 3 / 4, c.B * 3 / 4));
        }

        /// <summary>The text on an event: black on a light colour, white on a dark one.</summary>
        protected string GenerateTextColor(string color)
        {
            Color c = Parse(color);
            double luminance = 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;
            return luminance > 150 ? "#000000" : "#FFFFFF";
        }

        private static Color Parse(string color)
        {
            if (string.IsNullOrEmpty(color))
                return Color.White;
            try
            {
                return ColorTranslator.FromHtml(color.StartsWith("#", StringComparison.Ordinal) || !IsHex(color) ? color : "#" + color);
            }
            catch (Exception)
            {
                return Color.White;
            }
        }

        private static bool IsHex(string text)
        {
            int value;
            return text.Length == 6 && int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }

        private static string ToHex(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }
    }
}
