/*
 * Hosts one permission-grant unit on a page: an optional condition plus either item-level or
 * form-level permissions, chosen by a setting type. The host calls InitializeControl, then SetData
 * to fill the child controls and show only the relevant permission editor, and later CollectData
 * to read them back. A checkbox toggles the condition panel on the client through the same script
 * call that is attached to its click and returned as a startup script. The server re-applies the
 * panel's display style just before rendering, and a hidden field reports whether the unit was
 * hidden on the client.
 */
namespace ElriFen.PermissionBoost
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Microsoft.SharePoint;
    public class PermissionGrantUnitControl : UserControl, IStartupScriptControl
    {
        protected Label ConditionTitleLabel;
        protected CheckBox EnableConditionCheckBox;
        protected Panel ConditionControlPanel;
        protected ConditionControl ConditionControl;
        protected ItemPermissionControl ItemPermissionControl;
        protected FormPermissionControl FormPermissionControl;
        /// <summary>
        /// Posted back as "0" or "1"; IsHidden reads it from the request rather than from this
        /// control's value.
        /// </summary>
        public HiddenField HideThisField;

        /// <summary>
        /// Defaults to item permissions until InitializeControl replaces it, so CollectData and
        /// FilterControls treat an uninitialized unit as an item-permission unit.
        /// </summary>
        protected PermissionSettingType permissionPartType = PermissionSettingType.ItemPermission;

        #region GUI event handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Resets the hidden flag to visible on every request; IsHidden reads the raw posted
            // value, so it is not affected by this.
            this.HideThisField.Value = "0";

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!this.EnableConditionCheckBox.Checked)
            {
                this.ConditionControlPanel.Style[HtmlTextWriterStyle.Display] = "none";
            }

            SetUIText();
            RegisterJavascriptEvent();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Evaluated again here because postback data and SetData can change the checkbox after
            // OnLoad has set the panel style.
            if (!this.EnableConditionCheckBox.Checked)
            {
                this.ConditionControlPanel.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                // An empty value removes the inline display rule so the panel renders with its
                // normal layout.
                this.ConditionControlPanel.Style[HtmlTextWriterStyle.Display] = "";
            }

        }

        #endregion

        #region Public methods

        public void InitializeControl(SPList list, SPContentType contentType, PermissionSettingType permissionPartType, string workflowAssociationName)
        {
            this.permissionPartType = permissionPartType;

            // View permissions use none of the child editors, so their initialization is skipped
            // entirely.
            if (permissionPartType != PermissionSettingType.ViewPermission)
            {
                this.ConditionControl.InitializeControl(
                               list, contentType, null, ConditionType.Condition, workflowAssociationName);
                this.ItemPermissionControl.InitializeControl(list);
                this.FormPermissionControl.InitializeControl(list);
            }
        }

        public void SetData(SPList list, PermissionGrantUnit permissionGrantUnit)
        {
            this.EnableConditionCheckBox.Checked = permissionGrantUnit.EnableCondition;
            this.ConditionControl.SetData(permissionGrantUnit.Condition);
            this.ItemPermissionControl.SetData(permissionGrantUnit.ItemPermissionRoleNames);
            this.FormPermissionControl.SetData(list, permissionGrantUnit.FormPermission);

            // Runs after the editors are filled so that only the editor matching
            // permissionPartType stays visible.
            this.FilterControls();

        }

        public bool CollectData(PermissionGrantUnit permissionGrantUnit)
        {
            bool result = true;

            permissionGrantUnit.EnableCondition = this.EnableConditionCheckBox.Checked;
            string conditionString = string.Empty;
            // The condition is collected whether or not it is enabled, so a disabled condition
            // keeps its text.
            if (!this.ConditionControl.CollectData(out conditionString))
            {
                result = false;
            }
            permissionGrantUnit.Condition = conditionString;

            // Each check sets result to false but does not return early, so every relevant editor
            // still writes its data into permissionGrantUnit.
            if ((this.permissionPartType == PermissionSettingType.ItemPermission)
                && (!this.ItemPermissionControl.CollectData(permissionGrantUnit.ItemPermissionRoleNames)))
            {
                result = false;
            }

            if ((this.permissionPartType == PermissionSettingType.FormPermission)
                && (!this.FormPermissionControl.CollectData(permissionGrantUnit.FormPermission)))
            {
                result = false;
            }

            return result;
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Filter controls.
        /// </summary>
        private void FilterControls()
        {
            this.ItemPermissionControl.Visible = (this.permissionPartType == PermissionSettingType.ItemPermission);
            this.FormPermissionControl.Visible = (this.permissionPartType == PermissionSettingType.FormPermission);
        }

        /// <summary>
        /// Set UI Text.
        /// </summary>
        private void SetUIText()
        {
            this.ConditionTitleLabel.Text = PermissionGrantUnitControlRes.ConditionTitleLabel_Text;
            this.EnableConditionCheckBox.Text = PermissionGrantUnitControlRes.EnableConditionCheckBox_Text;
        }

        private string GetEnableOrDisableConditionScript()
        {
            // For example, checkbox id "a" and panel id "b" give
            // ElriFen_PU_EnableOrDisableCondition('a', 'b');. InvariantCulture keeps the output
            // independent of the server culture.
            return string.Format(CultureInfo.InvariantCulture,
                @"ElriFen_PU_EnableOrDisableCondition('{0}', '{1}');",
                this.EnableConditionCheckBox.ClientID,
                this.ConditionControlPanel.ClientID);
        }

        private void RegisterJavascriptEvent()
        {
            this.EnableConditionCheckBox.Attributes["onclick"] = this.GetEnableOrDisableConditionScript();
        }
        #endregion Private methods

        #region IStartupScriptControl Members

        public bool IsHidden
        {
            get
            {
                // A missing field yields null, which Convert.ToInt32 turns into 0 and so false;
                // "1" or any other nonzero number gives true; non-numeric text throws
                // FormatException.
                return Convert.ToBoolean(Convert.ToInt32(Page.Request[this.HideThisField.UniqueID]));
            }
        }

        public List<string> StartUpScripts
        {
            get
            {
                List<string> startupScriptList = new List<string>();

                // Running the toggle once at startup makes the client-side panel state match the
                // checkbox as rendered.
                startupScriptList.Add(this.GetEnableOrDisableConditionScript());

                return startupScriptList;
            }
        }

        #endregion
    }
}
