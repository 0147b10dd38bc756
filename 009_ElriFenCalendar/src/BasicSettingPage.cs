/*
 * Lets a user edit a calendar profile's basic display settings on a SharePoint page: the default
 * view, the filter, print, tooltip and expand toggles, auto-refresh, the agenda view mode and
 * colors. On init the page loads the profile if none is held yet and fills the view list. On the
 * first request it copies the stored settings into the controls. Before rendering it builds the
 * breadcrumb trail and registers scripts. OK builds a new settings object from the controls,
 * carries over values this page does not edit, saves it and returns to the main settings page,
 * while Cancel only returns.
 */
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.WebControls;
using System;
using System.Drawing;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar
{
    public class BasicSettingPage : SettingPageBase
    {
        public static readonly string PageName = "BasicSettingPage.aspx";

        protected SiteNavigatorControl NavigatorControl;

        protected InputFormSection BasicSettingSection;

        protected DropDownList ViewsDropDownList;

        protected CheckBox ShowFilterCheckBox;

        protected CheckBox ShowPrintCheckBox;

        protected CheckBox ShowTooltipCheckBox;

        protected CheckBox ExpandAllCheckBox;

        protected CheckBox AutoRefreshCheck;

        protected TextBox AutoRefreshTime;

        protected HiddenField AutoRefreshTimeValue;

        protected RadioButtonList RBLAgendViewShow;

        protected ColorSettingControl ColorSettingControl;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.InternalOnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InternalOnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.InternalOnPreRender(e);
            RegisterJs();
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // The stored refresh time is read before LoadCalendarProfile is called, so that
            // unchecking auto-refresh keeps the earlier interval instead of clearing it.
            string refreshTime = (this.CalendarProfile.BasicSetting != null) ? this.CalendarProfile.BasicSetting.RefreshTime : null;
            this.LoadCalendarProfile();
            BasicSettingProfile basicSettingProfile = new BasicSettingProfile();
            // Item values are numeric strings from ToString("d"), and Enum.Parse accepts numeric
            // strings, so the selected value maps straight back to the enum member.
            basicSettingProfile.DefaultView = (CalendarViewType)Enum.Parse(typeof(CalendarViewType), this.ViewsDropDownList.SelectedValue);
            basicSettingProfile.ShowDataSourceFilter = this.ShowFilterCheckBox.Checked;
            basicSettingProfile.ShowPrint = this.ShowPrintCheckBox.Checked;
            basicSettingProfile.ShowTooltip = this.ShowTooltipCheckBox.Checked;
            basicSettingProfile.ExpandAll = this.ExpandAllCheckBox.Checked;
            basicSettingProfile.AutoRefreshCheck = this.AutoRefreshCheck.Checked;
            // Selected indexes 1 and 2 map to the enum values 1 and 2. Any other index, including
            // -1 when nothing is selected, falls back to 0.
            basicSettingProfile.AgendViewShowMode = (AgendViewShow)((this.RBLAgendViewShow.SelectedIndex == 2) ? 2 : ((this.RBLAgendViewShow.SelectedIndex == 1) ? 1 : 0));
            if (this.CalendarProfile.BasicSetting != null)
            {
                // Agenda column renames are not edited here, so they are copied from the existing
                // setting; without this step saving would drop them.
                basicSettingProfile.AgendaColumnRenameItems = this.CalendarProfile.BasicSetting.AgendaColumnRenameItems;
            }
            if (this.AutoRefreshCheck.Checked)
            {
                // The interval is read from the hidden field AutoRefreshTimeValue, not from the
                // visible text box.
                basicSettingProfile.RefreshTime = this.AutoRefreshTimeValue.Value;
            }
            else
            {
                basicSettingProfile.RefreshTime = refreshTime;
            }
            basicSettingProfile.ColorByDefault = this.ColorSettingControl.ByDefault;
            // Custom colors are stored only when the default coloring is off; otherwise those
            // properties are left unset on the new object.
            if (!this.ColorSettingControl.ByDefault)
            {
                basicSettingProfile.BackgroundColor = this.ColorSettingControl.Color;
                basicSettingProfile.TextColor = this.ColorSettingControl.ColorOfText;
                // The border color is derived from the background color instead of being chosen by
                // the user.
                basicSettingProfile.BorderColor = GenerateBorderColor(this.ColorSettingControl.Color);
            }
            CalendarProfile.BasicSetting = basicSettingProfile;
            SaveProfile(this.CalendarProfile);
            this.Redirect(MainSettingPage.PageName);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(MainSettingPage.PageName);
        }

        private void InternalOnInit(EventArgs e)
        {
            // The profile is loaded only if none is held yet, so later handlers can rely on
            // CalendarProfile.
            if (CalendarProfile == null)
            {
                CalendarProfile = LoadCalendarProfile();
            }
            // Items are added in the order Day, Week, Month, Agenda. InternalOnLoad selects by an
            // index equal to the numeric DefaultView value, so this order must match the enum's
            // order.
            this.ViewsDropDownList.Items.Add(new ListItem
            {
                Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonDay),
                Value = CalendarViewType.Day.ToString("d")
            });
            // Week is preselected, which is the choice shown when no stored setting overrides it.
            this.ViewsDropDownList.Items.Add(new ListItem
            {
                Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonWeek),
                Value = CalendarViewType.Week.ToString("d"),
                Selected = true
            });
            this.ViewsDropDownList.Items.Add(new ListItem
            {
                Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonMonth),
                Value = CalendarViewType.Month.ToString("d")
            });
            this.ViewsDropDownList.Items.Add(new ListItem
            {
                Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.CommonAgenda),
                Value = CalendarViewType.Agenda.ToString("d")
            });
        }

        private void InternalOnLoad(EventArgs e)
        {
            // Controls are filled only on the first request, so a postback does not overwrite the
            // user's edits before OKButton_Click reads them.
            if (!base.Page.IsPostBack && this.CalendarProfile != null && this.CalendarProfile.BasicSetting != null)
            {
                this.ViewsDropDownList.SelectedIndex = Convert.ToInt32(this.CalendarProfile.BasicSetting.DefaultView);
                this.ShowFilterCheckBox.Checked = this.CalendarProfile.BasicSetting.ShowDataSourceFilter;
                this.ShowPrintCheckBox.Checked = this.CalendarProfile.BasicSetting.ShowPrint;
                this.ShowTooltipCheckBox.Checked = this.CalendarProfile.BasicSetting.ShowTooltip;
                this.AutoRefreshCheck.Checked = this.CalendarProfile.BasicSetting.AutoRefreshCheck;
                this.ExpandAllCheckBox.Checked = this.CalendarProfile.BasicSetting.ExpandAll;
                // An empty stored interval is shown as "10".
                this.AutoRefreshTime.Text = (string.IsNullOrEmpty(this.CalendarProfile.BasicSetting.RefreshTime) ? "10" : this.CalendarProfile.BasicSetting.RefreshTime);
                // The enum's numeric value is used directly as the radio list index, mirroring the
                // index-to-enum mapping in OKButton_Click.
                this.RBLAgendViewShow.SelectedIndex = (int)this.CalendarProfile.BasicSetting.AgendViewShowMode;
                if (!this.AutoRefreshCheck.Checked)
                {
                    // The interval box starts disabled when auto-refresh is off.
                    this.AutoRefreshTime.Enabled = false;
                }
                this.ColorSettingControl.ByDefault = this.CalendarProfile.BasicSetting.ColorByDefault;
                if (!this.CalendarProfile.BasicSetting.ColorByDefault)
                {
                    this.ColorSettingControl.Color = this.CalendarProfile.BasicSetting.BackgroundColor;
                    this.ColorSettingControl.ColorOfText = this.CalendarProfile.BasicSetting.TextColor;
                }
            }
        }

        private void InternalOnPreRender(EventArgs e)
        {
            this.BuildPageNavigator();
        }

        private void BuildPageNavigator()
        {
            // The first breadcrumb links back to the main settings page and carries the web part
            // id and URL in the query. The web part URL is key-value encoded before the whole path
            // is encoded.
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageTitle), Microsoft.SharePoint.Utilities.SPHttpUtility.UrlPathEncode(string.Format(SettingPageBase.PageUrlFormat, new object[]
            {
                base.Web.Url,
                ProjectGlobal.ProjectName,
                MainSettingPage.PageName,
                ProjectGlobal.WebPartIdKey,
                this.WebPartId,
                ProjectGlobal.WebPartUrlKey,
                Microsoft.SharePoint.Utilities.SPHttpUtility.UrlKeyValueEncode(this.WebPartUrl)
            }), true));
            // The entry for the current page gets an empty URL.
            this.NavigatorControl.AppendNavigatorItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.BasicSettingPage_Title), string.Empty);
        }

        private void RegisterJs()
        {
            Type type = base.GetType();
            string scriptKey = "jQueryScript";
            string scriptUrl = "/_layouts/15/ElriFen.Calendar/jquery-1.9.1.min.js";
            // jQuery is included only once per page type, even if this method runs again.
            if (!base.Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey))
            {
                base.Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrl);
            }
            // The localized dialog title is exposed to client script as the global variable
            // agendarViewDlgTitle.
            base.Page.ClientScript.RegisterClientScriptBlock(base.GetType(), "agendarViewDlgTitle", string.Format(" var agendarViewDlgTitle=\"{0}\";", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WebPartSetting_BasicSettingPage_CustomeAgendaColumn_dlgTitle)), true);
        }
    }
}
