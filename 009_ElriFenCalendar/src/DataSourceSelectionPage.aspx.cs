/*
 * Shows the choice of calendar data source within the web part settings pages. In PreRender it
 * adds a two-step breadcrumb, a link back to the main settings page followed by this page's title,
 * and points each of the four source options at the matching setting page URL built by
 * BuildRedirectPageUrl.
 */
using System;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Calendar
{
    public class DataSourceSelectionPage : SettingPageBase
    {
        /// <summary>
        /// Controls bound from the page markup; only the navigator and the HtmlAnchor fields are
        /// set in this code.
        /// </summary>
        protected SiteNavigatorControl NavigatorControl;
        protected EncodedLiteral TitleEncodedLiteral;
        protected HtmlAnchor SPListCalendarImgLink;
        protected HtmlImage SPListCalendarImg;
        protected HtmlAnchor SPListCalendarLink;
        protected EncodedLiteral SPListCalendarLinkEncodedLiteral;
        protected EncodedLiteral SPListCalendarDescEncodedLiteral;
        protected HtmlAnchor ExchangeCalendarImgLink;
        protected HtmlImage ExchangeCalendarImg;
        protected HtmlAnchor ExchangeCalendarLink;
        protected EncodedLiteral ExchangeCalendarLinkEncodedLiteral;
        protected EncodedLiteral ExchangeCalendarDescEncodedLiteral;
        protected HtmlAnchor GoogleCalendarImgLink;
        protected HtmlImage GoogleCalendarImg;
        protected HtmlAnchor GoogleCalendarLink;
        protected EncodedLiteral GoogleCalendarLinkEncodedLiteral;
        protected EncodedLiteral GoogleCalendarDescEncodedLiteral;
        protected HtmlAnchor ExternalListCalendarImgLink;
        protected HtmlImage ExternalListCalendarImg;
        protected HtmlAnchor ExternalListCalendarLink;
        protected EncodedLiteral ExternalListCalendarLinkEncodedLiteral;
        protected EncodedLiteral ExternalListCalendarDescEncodedLiteral;

        #region Events Handling
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.InternalOnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.InternalOnPreRender(e);
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// File name of this page, the same form as the other pages' PageName values passed to
        /// BuildRedirectPageUrl below.
        /// </summary>
        public static readonly string PageName = "DataSourceSelectionPage.aspx";

        private void InternalOnInit(EventArgs e)
        {
            
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.BuildPageNavigator();
            this.SetCommonProperties();
        }

        private void BuildPageNavigator()
        {
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle), this.BuildRedirectPageUrl(MainSettingPage.PageName));
            // The current page is the last step and gets an empty URL.
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SelectCalendarTypePageTitle), string.Empty);
        }

        private void SetCommonProperties()
        {
            // Each option has an image link and a text link, and both receive the same URL, so
            // clicking either opens the same setting page.
            string scalendarUrl = this.BuildRedirectPageUrl(SPListCalendarSettingPage.PageName);
            this.SPListCalendarImgLink.HRef = scalendarUrl;
            this.SPListCalendarLink.HRef = scalendarUrl;

            string calendarUrl = this.BuildRedirectPageUrl(ExchangeCalendarSettingPage.PageName);
            this.ExchangeCalendarImgLink.HRef = calendarUrl;
            this.ExchangeCalendarLink.HRef = calendarUrl;

            string googleUrl = this.BuildRedirectPageUrl(GoogleCalendarSettingPage.PageName);
            this.GoogleCalendarImgLink.HRef = googleUrl;
            this.GoogleCalendarLink.HRef = googleUrl;

            string EctUrl = this.BuildRedirectPageUrl(ECTCalendarSettingPage.PageName);
            this.ExternalListCalendarImgLink.HRef = EctUrl;
            this.ExternalListCalendarLink.HRef = EctUrl;

        }
        #endregion
    }
}
