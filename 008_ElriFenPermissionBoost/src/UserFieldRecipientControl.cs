/*
 * A user control for choosing which user fields of an SPList receive something. A radio pair
 * switches between direct user fields and related lookup user fields. SetData builds the checkbox
 * list from the list and a setting, and takes that setting from the hidden DataField when the
 * control itself posted back. OnLoad writes the setting into DataField as XML. Clicking either
 * radio sends a client callback, and GetCallbackResult rebuilds the list for the chosen mode and
 * returns JSON that the page script applies. CollectData copies the radio and checkbox state into
 * the caller's object.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using System.Web.UI;
using System.Reflection;
namespace ElriFen.PermissionBoost
{
    public class UserFieldRecipientControl : UserControl, ICallbackEventHandler, IStartupScriptControl
    {
        #region Variables
        protected CheckBoxList UserFieldCheckBoxList;
        protected RadioButton AdvancedUserFieldYesRadio;
        protected RadioButton AdvancedUserFieldNoRadio;
        protected HtmlControl AdvancedUserFieldDiv;
        protected HtmlControl SeparatorDiv;
        protected HtmlControl UserFieldCheckBoxsDiv;
        protected HiddenField DataField;
        protected HiddenField PostbackField;

        /// <summary>
        /// Defaults to false, which hides the advanced radio section unless InitControl is called
        /// with true.
        /// </summary>
        private bool displayAdvanced = false;
        // the list which the setting
        private SPList list;
        private UserFieldRecipientSetting userFieldSetting;
        
        // Javascript File
        internal static string UserFieldRecipientControlJS = "UserFieldRecipientControl.js";
        /// <summary>
        /// The value OnLoad writes to PostbackField; IsControlPostBack then finds it in the next
        /// posted form.
        /// </summary>
        private static string PostBack = "PostBack";
       

        /// <summary>
        /// The JSON payload of a callback. The two IDs tell the client script which hidden field
        /// and which div to update with the matching values.
        /// </summary>
        [Serializable]
        public class BasicCallBackData
        {
            private string dataFieldID = string.Empty;
            public string DataFieldID
            {
                get { return dataFieldID; }
                set { dataFieldID = value; }
            }

            private string dataFieldValue = string.Empty;
            public string DataFieldValue
            {
                get { return dataFieldValue; }
                set { dataFieldValue = value; }
            }

            private string userFieldCheckBoxsDivID = string.Empty;
            public string UserFieldCheckBoxsDivID
            {
                get { return userFieldCheckBoxsDivID; }
                set { userFieldCheckBoxsDivID = value; }
            }

            private string userFieldCheckBoxsValue = string.Empty;
            public string UserFieldCheckBoxsValue
            {
                get { return userFieldCheckBoxsValue; }
                set { userFieldCheckBoxsValue = value; }
            }
        }
        #endregion
        #region Public Method

        /// <summary>
        /// Only stores the flag; FilterControls applies it in OnLoad, so it must be called before
        /// this control's OnLoad.
        /// </summary>
        public void InitControl(bool displayAdvanced)
        {
            this.displayAdvanced = displayAdvanced;
        }

        /// <param name="list">SPlist which need to be displayed these data</param>
        public void SetData(SPList list, UserFieldRecipientSetting userFieldSetting)
        {
            // Kept for GetCallbackResult, which rebuilds the checkbox list from it. SetData
            // therefore has to run on callback requests too, before the callback result is
            // requested.
            this.list = list;

            // if the page is postback, get latest data (created by javascript) from from.
            if (IsControlPostBack)
            {
                // DataField holds the setting the client script last wrote. If it cannot be
                // deserialized, the setting passed in is used instead.
                try
                {
                    this.userFieldSetting =
                        ElriFen.Util.Xml.XmlSerializerT<UserFieldRecipientSetting>.Deserialize(
                        Request.Form[DataField.UniqueID]);
                }
                catch (Exception)
                {
                    this.userFieldSetting = userFieldSetting;
                }
            }
            else
            {
                this.userFieldSetting = userFieldSetting;
            }

            // A null setting becomes an empty one, meaning direct user fields with nothing
            // selected.
            if (this.userFieldSetting == null)
            {
                this.userFieldSetting = new UserFieldRecipientSetting();
            }

            // Must run before OnLoad, which serializes userFieldSetting into DataField.
            SetDataForUserFieldCheckBoxs(this.list, this.userFieldSetting);
            SetUIText();
        }

        /// <summary>
        /// Sync data from control to userFieldSetting
        /// </summary>
        public bool CollectData(UserFieldRecipientSetting userFieldSetting)
        {
            CollectDataForUserFieldCheckBoxs(userFieldSetting);
            return true;
        }

        #endregion
        #region Protected Method
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            FilterControls();
            RegisterJavascript();

            PostbackField.Value = PostBack;

            // Stores the current setting as XML so the next postback of this control can restore
            // it in SetData.
            DataField.Value =
                ElriFen.Util.Xml.XmlSerializerT<UserFieldRecipientSetting>.Serialize(userFieldSetting);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Runs in OnPreRender, which callback requests skip, so the script is registered only
            // for full page renders.
            RegisterStartUpJavascript();
        }

        #endregion
        #region Private method

        private void SetDataForUserFieldCheckBoxs(SPList list, 
            UserFieldRecipientSetting userFieldSetting)
        {
            // Cleared first, so repeated calls from postbacks and callbacks do not add duplicate
            // items.
            UserFieldCheckBoxList.Items.Clear();
            List<string> allUserFields = new List<string>();
            if (userFieldSetting.IsLookupedFields)
            {
                AdvancedUserFieldYesRadio.Checked = true;
                AdvancedUserFieldNoRadio.Checked = false;
            }
            else
            {
                AdvancedUserFieldYesRadio.Checked = false;
                AdvancedUserFieldNoRadio.Checked = true;
            }

            // The mode flag chooses where the field names come from: related lookup fields, or the
            // list's own user fields.
            if (userFieldSetting.IsLookupedFields)
            {
                allUserFields = FieldUtility.GetAllRelatedUserFields(list);
            }
            else
            {
                allUserFields = ProjectGlobal.GetAllUserFields(list);
            }

            ListItem listItem;
            foreach (string userField in allUserFields)
            {
                listItem = new ListItem();
                listItem.Text = userField;
                listItem.Value = userField;
                UserFieldCheckBoxList.Items.Add(listItem);
            }

            // Only names present in the new list get checked. A stored field that is missing is
            // not shown, and CollectData will then drop it.
            foreach (ListItem item in UserFieldCheckBoxList.Items)
            {
                if (userFieldSetting.UserFields.Contains(item.Value))
                {
                    item.Selected = true;
                }
            }
        }

        private void SetUIText()
        {
            AdvancedUserFieldYesRadio.Text = UserFieldRecipientControlRes.AdvancedUserFieldYesRadio_Text;
            AdvancedUserFieldNoRadio.Text = UserFieldRecipientControlRes.AdvancedUserFieldNoRadio_Text;
        }

        /// <summary>
        /// Collect data to userFieldSetting
        /// </summary>
        protected void CollectDataForUserFieldCheckBoxs(UserFieldRecipientSetting userFieldSetting)
        {
            // True only when Yes is checked and No is not.
            userFieldSetting.IsLookupedFields = AdvancedUserFieldYesRadio.Checked && !AdvancedUserFieldNoRadio.Checked;
            // The caller's list is replaced rather than merged, so unchecked fields are removed
            // from it.
            userFieldSetting.UserFields.Clear();
            foreach (ListItem item in UserFieldCheckBoxList.Items)
            {
                if (item.Selected)
                {
                    userFieldSetting.UserFields.Add(item.Value);
                }
            }
        }

        private void FilterControls()
        {
            AdvancedUserFieldDiv.Visible = displayAdvanced;
        }
        #endregion
        #region JS

        /// <summary>
        /// Register Client script
        /// </summary>
        private void RegisterJavascript()
        {
            Type classType = this.GetType();

            string scriptKey = UserFieldRecipientControlJS;
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(classType, scriptKey))
            {
                string UrlValue = Web.UrlUtility.MakeSuffixedJavascriptUrl(UserFieldRecipientControlJS,
                    Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(classType, scriptKey, UrlValue);
            }

            // The client function named here receives the callback result.
            string changeCheckBoxScriptName = "ElriFen_PG_ChangeUserFieldAdvanedCheckBox";
            // Both radios get the same onclick. ProjectGlobal.InitCallBack is prepended to an
            // asynchronous callback reference whose argument and context are null.
            AdvancedUserFieldYesRadio.Attributes["onclick"] = String.Format("{0}{1}", 
                ProjectGlobal.InitCallBack, 
                this.Page.ClientScript.GetCallbackEventReference(this, 
                    null, 
                    changeCheckBoxScriptName, 
                    null, 
                    true));
            AdvancedUserFieldNoRadio.Attributes["onclick"] = String.Format("{0}{1}",
                ProjectGlobal.InitCallBack,
                this.Page.ClientScript.GetCallbackEventReference(this,
                    null, 
                    changeCheckBoxScriptName, 
                    null, 
                    true));
        }

        private void RegisterStartUpJavascript()
        {
            Type classType = this.GetType();
            // The script text also serves as its registration key, so each distinct div ID is
            // registered once.
            string startupScript = 
                string.Format("ElriFen_PG_DynamicChangeUserListHeight('{0}');",
                    UserFieldCheckBoxsDiv.ClientID);

            if (!this.Page.ClientScript.IsStartupScriptRegistered(classType,
                startupScript))
            {
                this.Page.ClientScript.RegisterStartupScript(classType,
                    startupScript,
                    startupScript,
                    true);
            }
        }

        #endregion
        #region ICallbackEventHandler Members
        /// <summary>
        /// Builds a fresh setting from the radio and checkbox state on the request, rebuilds the
        /// list for the chosen mode, and returns the new XML and the div's inner HTML as JSON.
        /// </summary>
        public string GetCallbackResult()
        {
            UserFieldRecipientSetting newUserFieldSetting = new UserFieldRecipientSetting();

            CollectDataForUserFieldCheckBoxs(newUserFieldSetting);

            // Switching modes keeps only the checked names that also exist in the other mode's
            // field list.
            SetDataForUserFieldCheckBoxs(list, newUserFieldSetting);
            BasicCallBackData callbackResult = new BasicCallBackData();
            callbackResult.DataFieldID = DataField.ClientID;
            callbackResult.DataFieldValue = 
                ElriFen.Util.Xml.XmlSerializerT<UserFieldRecipientSetting>.Serialize(newUserFieldSetting);
            callbackResult.UserFieldCheckBoxsDivID = UserFieldCheckBoxsDiv.ClientID;
            // The div's child controls are rendered to HTML so the client can replace the checkbox
            // list without a full postback.
            callbackResult.UserFieldCheckBoxsValue = ProjectGlobal.GetChildControlsCallbackHtml(UserFieldCheckBoxsDiv);

           return JsonConverter.ToJSON(callbackResult);
        }

        /// <summary>
        /// The callback argument is ignored; all the work happens in GetCallbackResult.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
        }

        #endregion

        #region IStartupScriptControl Members

        /// <summary>
        /// Returns a new empty list on each call; startup script is registered directly in
        /// OnPreRender instead.
        /// </summary>
        public List<string> StartUpScripts
        {
            get
            {
                return new List<string>();
            }
        }

        #endregion
        #region Properties
        private bool IsControlPostBack
        {
            // True only on a postback whose form contains this control's PostbackField with a
            // non-empty value, that is, a postback of a page where this control was rendered.
            get { return Page.IsPostBack && !string.IsNullOrEmpty(Request.Form[PostbackField.UniqueID]); }
        }
        #endregion
    }
}
