/*
 * Code-behind for the list settings page where a user picks which text columns get autocomplete.
 * OnInit disables Save when the license is invalid, fills the check box list with the list's text
 * columns, and then ticks the ones already stored by SettingHelper. That order matters because
 * SetData can only select items that InitFieldsSelector has already bound. Save replaces the
 * stored setting with the ticked internal names and shows the outcome as a SharePoint
 * notification. Cancel goes back to the list settings page in the browser without a postback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.ListManagement.AutoComplete.BL;
using ElriFen.ListManagement.AutoComplete.Model;
using ElriFen.ListManagement.Core.License;
using ElriFen.ListManagement.Core.UI;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.BatchEdit;
using ElriFen.ListManagement.BatchEdit.Resource;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.AutoComplete.TemplateControls
{
    public class AutoCompleteListSetting : UserControl, ISettingContent
    {
        private AutoCompleteFacade facade;
        protected UserControl TextFieldSettingSection;
        protected CheckBox SelectAllCkb;
        protected CheckBoxList TextFieldCkbList;
        protected Button SaveButton;
        protected Button CancelButton;
        protected LicenseControl LicenseStatusControl;

        /// <summary>
        /// Does nothing; all setup happens in OnInit.
        /// </summary>
        public void Init()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            var licenseUtility = ProjectGlobal.LicenseUtility;
            if (!licenseUtility.LicenseValid)
            {
                SaveButton.Enabled = false;
            }

            this.LicenseStatusControl.LoadLicenseInfo(licenseUtility);

            // With no list in context, no facade is built, and the binding and selection below are
            // skipped.
            if (SPContext.Current.List == null)
            {
                return;
            }

            facade = new AutoCompleteFacade(SPContext.Current.List);

            // Attached before SetUI binds the list, since otherwise the encoding and click scripts
            // in the handler would not be applied.
            this.TextFieldCkbList.DataBound += new EventHandler(TextFieldCkbList_DataBound);
            string cancelUrl = String.Format("{0}/_layouts/15/listedit.aspx?List={1}", SPContext.Current.Web.Url, SPContext.Current.ListId);
            CancelButton.OnClientClick = string.Format("javascript: location.href = '{0}'; return false;", cancelUrl);
            SetUI();
            SetData();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string scriptKey = "autocompletekey";
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(scriptKey))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(scriptKey, SPContext.Current.Web.Url + "/_layouts/15/ElriFen.ListManagement.AutoComplete/Setting.js");
            }
        }

        private void TextFieldCkbList_DataBound(object sender, EventArgs e)
        {
            foreach (ListItem item in ((CheckBoxList)sender).Items)
            {
                // Titles are HTML-encoded because column titles are user-entered text shown as
                // check box labels.
                item.Text = SPHttpUtility.HtmlEncode(item.Text);
                // Each column box calls relativeSelect with the select-all box id, and SetUI wires
                // the select-all box with the list id, so each side of the pair points at the
                // other.
                item.Attributes["onclick"] = string.Format("ElriFen.ListManagement.AutoComplete.relativeSelect(event, '{0}');", this.SelectAllCkb.ClientID);
            }
        }

        protected void SaveButton_Click(object sender, EventArgs e)
        {
            string scriptTemplate = "ExecuteOrDelayUntilScriptLoaded(function(){{ var notify=SP.UI.Notify.addNotification('{0}', true);setTimeout(function () {{SP.UI.Notify.removeNotification(notify); }}, 3000);}},'core.js');";
            string message = string.Empty;
            // Saving needs a list and a license status other than Error; otherwise the license
            // control's message is shown instead.
            if (SPContext.Current.List != null && this.LicenseStatusControl.Status != LicenseStatus.Error)
            {
                var conf = new Model.Setting();

                // A fresh Setting is built from only the ticked boxes, so unticked columns drop
                // out of the stored setting.
                conf.Fields.AddRange(this.TextFieldCkbList.Items.Cast<ListItem>().Where(item => item.Selected).Select(item => item.Value));
                try
                {
                    SettingHelper.SaveSetting(SPContext.Current.List, conf);
                    message = PRIBENIXClassifierAutoCompleteUI.SaveSuccessful;
                }
                catch (Exception ex)
                {
                    // The exception message becomes the notification text rather than being
                    // rethrown.
                    message = ex.Message;
                }
            }
            else
            {
                message = this.LicenseStatusControl.Message;
            }

            // The notification is removed after 3000 ms, and the key includes ClientID so each
            // control instance registers its own script.
            this.Page.ClientScript.RegisterStartupScript(GetType(), ClientID + "addNotificationSuccess", string.Format(scriptTemplate, message), true);

        }

        private void SetUI()
        {
            (this.TextFieldSettingSection as InputFormSection).Title = PRIBENIXClassifierAutoCompleteUI.FieldsSettingTitle;
            (this.TextFieldSettingSection as InputFormSection).Description = PRIBENIXClassifierAutoCompleteUI.FieldsSettingDescription;
            this.SaveButton.Text = PRIBENIXClassifierAutoCompleteUI.Save;
            this.CancelButton.Text = PRIBENIXClassifierAutoCompleteUI.Cancel;
            this.SelectAllCkb.Text = PRIBENIXClassifierAutoCompleteUI.SelectAll;
            this.SelectAllCkb.Attributes["onclick"] = string.Format("ElriFen.ListManagement.AutoComplete.relativeSelect(event, '{0}' );", this.TextFieldCkbList.ClientID);
            InitFieldsSelector();
        }

        private void InitFieldsSelector()
        {
            this.TextFieldCkbList.Items.Clear();
            this.TextFieldCkbList.DataSource = facade.GetTextFields();

            // The data source is a dictionary, so each entry's Value (the column title) becomes
            // the label and its Key (the internal name) becomes the item value that gets stored.
            this.TextFieldCkbList.DataTextField = "Value";
            this.TextFieldCkbList.DataValueField = "Key";
            this.TextFieldCkbList.DataBind();
        }

        private void SetData()
        {
            if (SPContext.Current.List != null)
            {
                Setting conf = SettingHelper.LoadSetting(SPContext.Current.List);
                if (conf != null)
                {
                    var fields = conf.Fields;
                    foreach (string column in fields)
                    {
                        // Stored names with no matching box, such as a column that no longer
                        // exists, are skipped.
                        ListItem item = this.TextFieldCkbList.Items.Cast<ListItem>().FirstOrDefault(lt => lt.Value == column);
                        if (item != null)
                        {
                            item.Selected = true;
                        }
                    }

                    // Select all is ticked on matching counts alone; for example, 3 text columns
                    // and 3 stored names tick it.
                    if (facade.GetTextFields().Count == fields.Count)
                    {
                        this.SelectAllCkb.Checked = true;
                    }
                }
            }
        }
    }
}
