/*
 * Shows one calendar event read through an ECT accessor profile in a SharePoint dialog page and
 * lets permitted users edit or delete it. On every load the page makes sure the calendar profile
 * exists, picks the accessor profile named in the query string, and fetches the event through
 * CalendarUtility with that accessor. Only the first request copies the event into the literals
 * and sets which buttons are visible. Before rendering it adds the shared settings script and
 * wires client-side handlers, so edit navigates without a postback and delete posts back only
 * after the user confirms.
 */
using Microsoft.SharePoint.WebControls;
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

using System.Data.OleDb;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    public class DispECTEventPage : PageBase
    {
        protected SPLinkButton EditSPLinkButton;
        protected SPLinkButton DeleteSPLinkButton;
        protected EncodedLiteral TitleEncodedLiteral;
        protected EncodedLiteral TitleContentEncodedLiteral;
        protected EncodedLiteral StartTimeEncodedLiteral;
        protected EncodedLiteral StartTimeContentEncodedLiteral;
        protected EncodedLiteral EndTimeEncodedLiteral;
        protected EncodedLiteral EndTimeContentEncodedLiteral;
        protected EncodedLiteral AllDayEventEncodedLiteral;
        protected EncodedLiteral AllDayEventContentEncodedLiteral;
        protected HtmlTableRow AllDayEventRow;
        protected HtmlInputButton CloseButton;

        public static readonly string PageName = "DispECTEventPage.aspx";
        /// <summary>
        /// Set by InitCalendarAccessorProfile. Loading, binding, the edit URL and delete all read
        /// it, so it must be resolved before any of them run.
        /// </summary>
        private ECTAccessorProfile AccessorProfile { get; set; }
        private ElriFen.Calendar.Model.ICalendarItem CalendarItem { get; set; }

        public string DeleteEventConfirmText
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CalendarViewDeleteEventConfirmText);
            }
        }

        public string EditEventItemUrl
        {
            get
            {
                // EditItemUrl is joined with '&', so it must already carry a query string. Query
                // keys ignore case, so "ID" reads the same value that LoadAppointment reads as
                // "id". Example: EditItemUrl "Edit.aspx?v=1", ID 7 and accessor id 3 give
                // "Edit.aspx?v=1&ID=7&<key>=3&IsDlg=1".
                return string.Format("{0}&ID={1}&{2}={3}&IsDlg=1", AccessorProfile.EditItemUrl, Request.QueryString["ID"], ProjectGlobal.CalendarAccessorIdKey, Request.QueryString[ProjectGlobal.CalendarAccessorIdKey]);
            }
        }

        public string PageTitle
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PageTitleViewEvent);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        private void InternalOnLoad(EventArgs e)
        {
            // This is loaded only when the base class has not already supplied it.
            // InitCalendarAccessorProfile enumerates its AccessorProfiles next, so this step must
            // come first.
            if (null == this.CalendarProfile)
            {
                this.CalendarProfile = this.LoadCalendarProfile();
            }
            this.InitCalendarAccessorProfile();
            this.LoadAppointment();
            // A postback such as the delete click still resolves the accessor and reloads the
            // event, because the click handler runs after OnLoad and needs AccessorProfile. It
            // skips rebinding the display.
            if (!IsPostBack)
            {
                this.BindAppointment();
            }
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.RegisterJavaScript();
            this.SetCommonProperties();
        }

        #region event handler
        protected void DeleteSPLinkButton_Click(object sender, EventArgs e)
        {
            // ASP.NET decodes a '+' in a query value as a space, so spaces are turned back into
            // '+' to rebuild an identifier that contained plus signs.
            string eventId = Request.QueryString["id"].Replace(" ", "+");
            if (!string.IsNullOrEmpty(eventId))
            {
                // Only a successful delete closes the dialog. On failure nothing is registered and
                // the page re-renders.
                if (CalendarUtility.DeleteEvent(this.AccessorProfile, eventId))
                {
                    Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "closedialog", "CloseDialogWithSuccess();", true);
                }
            }
        }
        #endregion

        #region private method
        private void InitCalendarAccessorProfile()
        {
            string profileId = Request.QueryString[ProjectGlobal.CalendarAccessorIdKey];
            if (!string.IsNullOrEmpty(profileId))
            {
                foreach (CalendarAccessorProfileBase profile in CalendarProfile.AccessorProfiles)
                {
                    // This is an exact, case-sensitive match of the ID's string form against the
                    // raw query value. AccessorProfile stays null when the key is absent, when no
                    // profile matches, or when the match is another accessor type, since the cast
                    // yields null.
                    if (profile.ID.ToString() == profileId)
                    {
                        this.AccessorProfile = profile as ECTAccessorProfile;
                        break;
                    }
                }
            }
        }

        private void LoadAppointment()
        {
            string eventId = Request.QueryString["id"].Replace(" ", "+");
            if (!string.IsNullOrEmpty(eventId))
            {
                CalendarItem = CalendarUtility.GetEvent(this.AccessorProfile, eventId);
            }
        }

        private void BindAppointment()
        {
            this.TitleContentEncodedLiteral.Text = CalendarItem.Title;
            this.StartTimeContentEncodedLiteral.Text = CalendarItem.StartDate;
            this.EndTimeContentEncodedLiteral.Text = CalendarItem.EndDate;
            this.AllDayEventContentEncodedLiteral.Text = CalendarItem.IsAllDayEvent.ToString();
            // Edit and delete are offered only when the accessor is writable and the current user
            // passes the accessor's own permission check on this Web.
            this.EditSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserEditEvent(this.Web);
            this.DeleteSPLinkButton.Visible = !this.AccessorProfile.Readonly && this.AccessorProfile.CanUserDeleteEvent(this.Web);
            // The all-day row is shown only when the accessor profile names a column for that
            // flag; otherwise display:none hides it.
            if (!string.IsNullOrEmpty(this.AccessorProfile.IsAllDayColumnName))
            {
                this.AllDayEventRow.Style[HtmlTextWriterStyle.Display] = "";
            }
            else
            {
                this.AllDayEventRow.Style[HtmlTextWriterStyle.Display] = "none";
            }
        }

        private void RegisterJavaScript()
        {
            Type type = this.GetType();
            string key = "CalendarSettingScript";
            string url = @"/_layouts/15/ElriFen.Calendar/calendarsetting.js";
            // The include is registered once per page type and key, and the version suffix is
            // added only at that point.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, key))
            {
                url = ProjectGlobal.AddVersionSuffix(url);
                Page.ClientScript.RegisterClientScriptInclude(type, key, url);
            }

            // Returning false cancels the postback, so edit only navigates. The confirm result
            // decides whether the delete postback, and so DeleteSPLinkButton_Click, happens.
            // JavaScriptStringEncode keeps quotes in the URL or text from ending the single-quoted
            // literal.
            this.EditSPLinkButton.OnClientClick = string.Format("window.location = '{0}'; return false;", HttpUtility.JavaScriptStringEncode(this.EditEventItemUrl));
            this.DeleteSPLinkButton.OnClientClick = string.Format("return confirm('{0}');", HttpUtility.JavaScriptStringEncode(this.DeleteEventConfirmText));
        }

        private void SetCommonProperties()
        {
            
        }
        #endregion
    }
}
