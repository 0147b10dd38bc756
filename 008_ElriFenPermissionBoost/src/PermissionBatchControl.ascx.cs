/*
 * Lets a user pick whether to add or remove permissions for chosen people on a SharePoint list,
 * stores those choices in the host page's association data, and then sends the user to the apply
 * form. The host page must call InitControl and SetData before Apply is clicked, because the click
 * handler uses the list and page they store. Before redirecting, it turns off the Enabled flag in
 * the list's permission workflow association, and rewrites that XML only if a flag actually
 * changed. The Apply button is enabled only while the license is valid.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.License;

namespace ElriFen.PermissionBoost
{
    public class PermissionBatchControl : System.Web.UI.UserControl
    {
        protected Label SetTypeLabel;
        protected RadioButtonList SetTypeList;
        protected Label PeopleControlLabel;
        protected PeopleSelectionControl IncludePeopleSelectionControl;
        protected Label RoleLabel;
        protected PermissionGrantControl PermissionGrantControl;
        protected Button ApplyButton;

        private SPList list;

        private LicenseUtilityEx licenseUtil;

        private PermissionBatchPageBase permissionBatchPage;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The license utility is fetched here so OnPreRender can read LicenseValid. The two
            // radio items are rebuilt on every request, before view state and posted values are
            // applied, so the user's selection can be restored onto them.
            licenseUtil = ProjectGlobal.GetLicenseUtility(SPContext.Current.Web, PermissionProductType.PermissionBatch);
            this.InitializeSetTypeList();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // On first display nothing is selected, so Add becomes the default.
            if (string.IsNullOrEmpty(SetTypeList.SelectedValue))
            {
                SetTypeList.SelectedValue = PermissionBatchType.AddPermission.ToString();
            }
        }

        private void InitializeSetTypeList()
        {
            SetTypeList.Items.Clear();

            ListItem setPermissionTypeAddItem = new ListItem();
            setPermissionTypeAddItem.Value = PermissionBatchType.AddPermission.ToString();
            setPermissionTypeAddItem.Text = PermissionBatchControlRes.SetPermissionTypeAddItem_Text;
            SetTypeList.Items.Add(setPermissionTypeAddItem);

            ListItem setPermissionTypeRemoveItem = new ListItem();
            setPermissionTypeRemoveItem.Value = PermissionBatchType.RemovePermission.ToString();
            setPermissionTypeRemoveItem.Text = PermissionBatchControlRes.SetPermissionTypeRemoveItem_Text;
            SetTypeList.Items.Add(setPermissionTypeRemoveItem);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
                   
            SetTypeLabel.Text = PermissionBatchControlRes.SetTypeLabel_Text;
            PeopleControlLabel.Text = PermissionBatchControlRes.PeopleControlLabel_Text;
            RoleLabel.Text = PermissionBatchControlRes.RoleLabel_Text;
            ApplyButton.Text = PermissionBatchControlRes.ApplyButtonText;
            // If the user cancels the confirm dialog, the script returns false and no postback
            // happens.
            ApplyButton.OnClientClick = string.Format("javascript:return confirm('{0}');", PermissionBatchControlRes.ApplyButtonWarning);

            ApplyButton.Enabled = licenseUtil.LicenseValid;
        }

        public void InitControl(SPList list)
        {
            this.list = list;

            IncludePeopleSelectionControl.InitializeControl(list.ParentWeb.Site, list, null, PermissionSettingType.ItemPermission, PeopleSelectionType.IncludePeopleSetting, String.Empty);
            PermissionGrantControl.InitializeControl(list, null, PermissionSettingType.ItemPermission, String.Empty);
        }

        public void SetData(SPList list, PermissionBatchPageBase permissionBatchPage)
        {
            this.permissionBatchPage = permissionBatchPage;
            IncludePeopleSelectionControl.SetData(list, new PeopleSelectionSetting());
            PermissionGrantControl.SetData(list, new PermissionGrantSetting());

        }

        protected void ApplyButton_Click(object sender, EventArgs e)
        {
            // If collection fails, the page stays as it is, and the workflow association is not
            // touched.
            if (!this.CollectData(this.permissionBatchPage.AssociationData))
            {
                return;
            }

            // The workflow is disabled before the user is saved and the page redirects, so the
            // apply form starts with the workflow's Enabled flag already false.
            DisablePermissionWorkflow(list);

            this.permissionBatchPage.AssociationData.EnsureUser(list.ParentWeb);
            this.permissionBatchPage.Redirect(PermissionBatchApplyForm.PAGE_NAME);
        }

        #region Collect data

        protected bool CollectData(PermissionSettingPart permissionPart)
        {
            bool succeeded = true;
            // Because OnLoad sets a default, the parsed value is normally one of the two enum
            // names added in InitializeSetTypeList.
            if (this.SetTypeList.SelectedValue != null)
            {
               permissionPart.PermissionBatchType = (PermissionBatchType)(Enum.Parse(typeof(PermissionBatchType), this.SetTypeList.SelectedValue));
            }
            else
            {
                permissionPart.PermissionBatchType = PermissionBatchType.AddPermission;
            }

            // Both child controls are always asked to collect, even when the first one fails, and
            // the result is false if either fails.
            if (!IncludePeopleSelectionControl.CollectData(permissionPart.IncludePeoples))
            {
                succeeded = false; 
            }
            if (!PermissionGrantControl.CollectData(permissionPart.PermissionGrantSetting))
            {
                succeeded = false;
            }
            return succeeded;
        }

        #endregion
        
        internal static void DisablePermissionWorkflow(SPList list)
        {
            // If the list has no matching association, or its data is empty, nothing changes.
            SPWorkflowAssociation associatiopn = MiscUtility.GetAssociationByBaseID(list, ProjectGlobal.PermissionWorkflowId);

            if (associatiopn != null)
            {
                string associationData = associatiopn.AssociationData;
                if (!String.IsNullOrEmpty(associationData))
                {
                    XmlDocument dom = new XmlDocument(); 
                    // With no resolver set, parsing does not fetch external entities or DTDs.
                    dom.XmlResolver = null;
                    bool changed = false;
                    bool loaded = false;
                    try
                    {
                        dom.LoadXml(associationData);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                        // If the first parse fails, the data is escaped and parsed once more. If
                        // that also fails, loaded stays false and the association is left
                        // unchanged.
                        associationData = PermissionAssociationDataV1.EscapeSettingXml(associationData);
                        try
                        {
                            dom.LoadXml(associationData);
                            loaded = true;
                            
                        }
                        catch (Exception)
                        {
                            // bad formated xml
                        }
                    }

                    if (loaded)
                    {
                        // Only the first PermissionSetting2 element is examined, and any later
                        // ones are ignored.
                        XmlNodeList settingNodeList = dom.GetElementsByTagName("PermissionSetting2");
                        if (settingNodeList.Count > 0)
                        {
                            XmlNode permissionSettingNode = settingNodeList[0];
                            changed = DisablePermissionSetting(permissionSettingNode);
                        }
                    }

                    if (changed)
                    {
                        // The saved text comes from the parsed document, so when the escape step
                        // was used, the escaped form is what gets stored.
                        associatiopn.AssociationData = dom.InnerXml;
                        list.UpdateWorkflowAssociation(associatiopn);
                    }
                }
            }
        }

        /// <summary>
        /// Only direct children named Enabled are checked. A value of "True" or "TRUE" becomes
        /// "false" and the method returns true. A value already set to "false", or any other text,
        /// is left alone, so running it a second time returns false and causes no update.
        /// </summary>
        private static bool DisablePermissionSetting(XmlNode permissionSettingNode)
        {
            bool changed = false;

            foreach (XmlNode permissionSettingChildNode in permissionSettingNode.ChildNodes)
            {
                if (permissionSettingChildNode.Name.Equals("Enabled"))
                {
                    string enabled = permissionSettingChildNode.InnerText;
                    if (enabled.Equals(Boolean.TrueString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        permissionSettingChildNode.InnerText = Boolean.FalseString.ToLower();
                        changed = true;
                    }
                }
            }

            return changed;
        }
    }
}
