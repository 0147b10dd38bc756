/*
 * Renders and edits one PermissionSetting on a SharePoint list settings page. The host page calls
 * InitializeControl to fill the radio lists and wire the Copy button, then SetData to store the
 * setting, select the radios and build one table row per part of the host's permission type. Each
 * button handler changes that same stored setting object, usually after CollectCurrentState has
 * written the radio choices into it, and then asks the host page to redirect so the next request
 * rebuilds the table. OnLoad hides rows that do not fit the host's type and wires client handlers.
 * OnPreRender applies the license state, sets resource texts and registers the startup script.
 * Import and export move the whole setting as XML through hidden fields that client script reads
 * and fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.License;
using ElriFen.Util;
using ElriFen.Util.Xml;
using ElriFen.Web;
using System.Text;

namespace ElriFen.PermissionBoost
{
    public partial class PermissionMainControl : UserControl, ICallbackEventHandler
    {
        #region Constants

        /// <summary>
        /// Prefixes of the IDs given to the per-row controls. Each ID is a prefix followed by a
        /// part index, and the click handlers strip exactly this prefix's length to get the index
        /// back.
        /// </summary>
        private static readonly string EditPermissionButtonKey = "EditPermissionButton";
        private static readonly string DeletePermissionButtonKey = "DeletionPermissionButton";
        private static readonly string EnablePermissionPartButtonKey = "EnablePermissionPartButton";
        /// <summary>
        /// Script include that RegisterJavascript registers once per page, resolved to a suffixed
        /// URL through the executing assembly.
        /// </summary>
        private static readonly string PermissionMainControlJS = "PermissionMainControl.js";
        /// <summary>
        /// Stylesheet under the layouts folder named after the project, registered on every load.
        /// </summary>
        private static readonly string PermissionMainControlCss = string.Format("/_layouts/{0}/PermissionMainControl.css", 
            ProjectGlobal.ProjectName);
        
        #endregion

        #region Field
        /// <summary>
        /// Host page that supplies the list, the permission type, the form name and the Redirect
        /// call used by the handlers.
        /// </summary>
        private IPermissionPageBase pageBase;
        /// <summary>
        /// License state; its LicenseValid flag enables or disables the editing controls and is
        /// also written into the startup script.
        /// </summary>
        private LicenseUtilityEx licenseUtil;
        /// <summary>
        /// The same object the host passed to SetData; the handlers change it in place rather than
        /// copying it.
        /// </summary>
        private PermissionSetting permissionSetting;
        private string workflowAssociationName;
        /// <summary>
        /// Row number last received through RaiseCallbackEvent.
        /// </summary>
        private int displayRowNumber;
        #endregion

        /// <summary>
        /// Must run before SetData, because it stores the page and license used while the parts
        /// table is built and fills the radio lists that SetData then selects from.
        /// </summary>
        public void InitializeControl(IPermissionPageBase pageBase, LicenseUtilityEx licenseUtil)
        {
            this.pageBase = pageBase;
            this.licenseUtil = licenseUtil;

            // Initialize Permission Enable Status RadioButtons.
            InitializeEnablePermissionList();
            // Initialize Default View Permission RadioButtons.
            InitializeDefaultViewPermissionRadioButtons();
            // Initialize Relative ColummPermission To View RadioButtons.
            InitializeRelativeColumnPermissionToViewList();
            // Wire the Copy button event.
            CopyPermissionButton.Click += new EventHandler(CopyPermissionButton_Click);
        }

        /// <summary>
        /// SetData needs InitializeControl first, because each value selected below must match an
        /// item that those initializers added.
        /// </summary>
        public void SetData(PermissionSetting permissionSetting, string workflowAssociationName, 
            Panel displayContentPanel)
        {
            this.workflowAssociationName = workflowAssociationName;
            this.permissionSetting = permissionSetting;
            this.DisplayContentPanel = displayContentPanel;

            // Convert.ToString of a bool gives "True" or "False", which are the item values of
            // EnablePermissionList.
            this.EnablePermissionList.SelectedValue = Convert.ToString(permissionSetting.Enabled);
            // Lowercased because this list's item values are "true" and "false".
            this.RelativeColummPermissionToViewRadioButtons.SelectedValue = 
                Convert.ToString(permissionSetting.RelativeColummPermissionToView).ToLower();
            // The enum name, such as "Visible", matches the item values built from the same enum.
            this.DefaultViewPermssionRadioButtons.SelectedValue =
                Convert.ToString(permissionSetting.DefaultViewPermissionType);

            // The rows and their buttons are created here. For their Click events to be raised on
            // a postback, SetData must run again and recreate them with the same IDs before
            // postback events are processed.
            this.InitializePermissionPartsTable(permissionSetting);

            // The file name and the serialized setting are kept in hidden fields, so the client
            // download script can read them without another request.
            FileNameHiddenField.Value = this.GetExportFileName();
            ExportDataHiddenField.Value = XmlSerializerT<PermissionSetting>.Serialize(permissionSetting,
                System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Writes the current radio selections into the setting stored by SetData.
        /// </summary>
        public void CollectData(PermissionSetting permissionSetting)
        {
            this.CollectCurrentState();
        }

        #region Page Event Handler
        /// <summary>
        /// FilterElements reads the stored setting, so SetData must have run before this control
        /// loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The server-side import runs only if the client function in the button's onclick
            // returns true and lets the postback happen.
            this.ImportButton.Click += new EventHandler(ImportButton_Click);
            this.FilterElements();

            // Register CSS file.
            ProjectGlobal.RegisterCssFile(this.Page, PermissionMainControlCss);
            // Register Javascript Events.
            this.RegisterJavascriptEvents();
        }

        /// <summary>
        /// Runs after the postback handlers, so the license checks and texts apply to the final
        /// control state. VerifyLicense also clears the client handlers set in OnLoad when the
        /// license is not valid.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Verify the license for editing UI.
            this.VerifyLicense();
            // Set UI text.
            this.SetUIText();
            // Register Javascript events.
            this.RegisterJavascript();
        }       

        /// <summary>
        /// Shared handler of the Add link buttons. The sender's ID decides which part form opens,
        /// and the query string carries the numeric part type.
        /// </summary>
        protected void AddPermissionButton_Click(object sender, EventArgs e)
        {
            // Saves the enable choice first; CollectCurrentState below writes it again along with
            // the other radio values.
            this.permissionSetting.Enabled = GetPermissionState();

            LinkButton button = sender as LinkButton;
            PermissionSettingType permissionPartType = GetPermissionSettingTypeByAddButtonID(button.ID);
            string redirectUrl = GetAddPermissionPartRedirectUrl(permissionPartType);
            
            // The radio choices are saved into the setting before leaving the page.
            this.CollectCurrentState();
            this.pageBase.Redirect(redirectUrl);
        }

        /// <summary>
        /// Opens the part form for the clicked row. For example, the ID "EditPermissionButton2"
        /// loses its 20-character prefix, leaving "2". That value indexes the full PermissionParts
        /// list, not the filtered list shown in the table.
        /// </summary>
        private void EditPermissionButton_Click(object sender, EventArgs e)
        {
            LinkButton button = sender as LinkButton;
            int partIndex = Convert.ToInt32(button.ID.Remove(0, EditPermissionButtonKey.Length));
            PermissionSettingPart permissionPart = this.permissionSetting.PermissionParts[partIndex];
            // The edit URL carries the part's Guid, and the target form is chosen from the part's
            // own type.
            string redirectUrl = this.GetEditPermissionPartRedirectUrl(permissionPart.Id,
                permissionPart.PartType);

            this.CollectCurrentState();
            this.pageBase.Redirect(redirectUrl);
        }

        private void DeletePermissionButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            // The prefix value "DeletionPermissionButton" is 24 characters, so an ID
            // "DeletionPermissionButton3" yields index 3.
            int partIndex = Convert.ToInt32(button.ID.Remove(0, DeletePermissionButtonKey.Length));
            // Removing a part shifts the indexes of the parts after it. The redirect rebuilds
            // every row, so the button IDs are renumbered to match.
            this.permissionSetting.PermissionParts.RemoveAt(partIndex);

            this.CollectCurrentState();
            // Redirecting to the same form reloads the page with the changed part list.
            this.pageBase.Redirect(this.pageBase.FormName);
        }

        private void EnablePermissionPartButton_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            // The 26-character prefix is stripped the same way as for the other row buttons.
            int partIndex = Convert.ToInt32(button.ID.Remove(0, EnablePermissionPartButtonKey.Length));

            PermissionSettingPart permissionPart = 
                this.permissionSetting.PermissionParts[partIndex];

            // Flips the part's state: an enabled part becomes disabled and a disabled one enabled.
            permissionPart.SetPermanentEnable(!permissionPart.Enabled);

            this.CollectCurrentState();
            
            this.pageBase.Redirect(this.pageBase.FormName);
        }

        /// <summary>
        /// Opens the redirect page setting form without query parameters.
        /// </summary>
        protected void EditViewPermissionRedirectPageSettingButton_Click(object sender, EventArgs e)
        {
            this.pageBase.Redirect(RedirectPageSettingForm.PageName);
        }

        /// <summary>
        /// Turns each role assignment on the list into an enabled item permission part that
        /// includes that user or group and grants the assignment's role names.
        /// </summary>
        private void CopyPermissionButton_Click(object sender, EventArgs e)
        {
            foreach (SPRoleAssignment assignment in this.pageBase.List.RoleAssignments)
            {
                // Each copied part gets a new Guid and is always of the item permission type.
                PermissionSettingPart permissionPart = new PermissionSettingPart(Guid.NewGuid(), 
                    PermissionSettingType.ItemPermission);
                permissionPart.Enabled = true;
                
                // Copy user/group.
                if (assignment.Member is SPUser)
                {
                    SPUser user = assignment.Member as SPUser;
                    // Users are stored by login name and groups by name; FormatPeoples later
                    // resolves both into display text.
                    permissionPart.IncludePeoples.Peoples.Add(user.LoginName);
                }
                else if (assignment.Member is SPGroup)
                {
                    permissionPart.IncludePeoples.Peoples.Add(assignment.Member.Name);
                }
                
                // Copy user role.
                PermissionGrantUnit permissionGrantUnit = new PermissionGrantUnit();
                permissionGrantUnit.EnableItemPermission = true;
                // GetRoleNamesFromAssignment leaves out Guest role bindings. An assignment holding
                // only those yields no names and is skipped by the continue below.
                permissionGrantUnit.ItemPermissionRoleNames.AddRange(GetRoleNamesFromAssignment(assignment));
                if (permissionGrantUnit.ItemPermissionRoleNames.Count == 0)
                    continue;

                // The new part's grant units are cleared, so it carries exactly the one unit built
                // above.
                permissionPart.PermissionGrantSetting.PermissionGrantUnits.Clear();
                permissionPart.PermissionGrantSetting.PermissionGrantUnits.Add(permissionGrantUnit);

                // A part for which ContainSimpleItemPermissionPart returns true is not added.
                if (permissionPart.PermissionGrantSetting.PermissionGrantUnits.Count > 0 && 
                    !this.permissionSetting.ContainSimpleItemPermissionPart(permissionPart))
                {
                    // The part's name is the readable list of its people; for example, a group
                    // called Owners gives "{Owners}".
                    permissionPart.Name = PermissionMainControl.FormatPeoples(this.pageBase.List.ParentWeb, 
                        permissionPart.IncludePeoples.Peoples, false);
                    this.permissionSetting.PermissionParts.Add(permissionPart);
                }
            }

            // Redirecting to the same form reloads it with the copied parts in the table.
            this.pageBase.Redirect(this.pageBase.FormName);
        }

        private void ImportButton_Click(object sender, EventArgs e)
        {
            // The XML comes from the hidden field whose client ID the import script receives.
            string settingDataXml = ImportDataHiddenField.Value;
            this.InternalImportPermissionSetting(settingDataXml);
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            this.CollectCurrentState();
            // Refreshes the export XML from the current state, calling Serialize without the
            // explicit UTF-8 encoding that SetData passes.
            ExportDataHiddenField.Value = XmlSerializerT<PermissionSetting>.Serialize(this.permissionSetting);
        }
        #endregion

        /// <summary>
        /// Builds "web_list_kind". For example, web "Team" and list "Tasks" on an item permission
        /// page give "Team_Tasks_" followed by the item permission display name. A page of any
        /// other type leaves the last part empty, so the name ends with an underscore.
        /// </summary>
        private string GetExportFileName()
        {
            string fileName = string.Empty;
            if (this.pageBase is PermissionMainForm)
                fileName = ProjectGlobalRes.ItemPermission_DisplayName1;
            else if (this.pageBase is ColumnPermissionMainForm)
                fileName = ProjectGlobalRes.FormPermission_DisplayName1;
            else if (this.pageBase is ViewPermissionMainForm)
                fileName = ProjectGlobalRes.ViewPermission_DisplayName1;
            
            return string.Format("{0}_{1}_{2}", 
                this.pageBase.List.ParentWeb.Title,
                this.pageBase.List.Title,
                fileName);
        }

        #region Event Handler
        /// <summary>
        /// Shows the assign permission panels only when the setting has at least one enabled item
        /// permission part. It then shows the rows that fit the host's type.
        /// </summary>
        private void FilterElements()
        {
            // Hide assign permission panels if there is not any enabled item permission part.
            if (!this.permissionSetting.ContainEnabledPermissionPart(PermissionSettingType.ItemPermission))
            {
                // A workaround to hide the title table.
                this.AssignPermissionPanel.Visible = false;
                this.AssignPermissionTitlePanel.Visible = false;
            }
            else
            {
                this.AssignPermissionPanel.Visible = true;
                this.AssignPermissionTitlePanel.Visible = true;
            }

            // Display/Hide elements in the permission main control for difference permission main form.
            switch(this.pageBase.PermissionSettingType)
            {
                // In all three branches the relative column row is hidden, and only the add row
                // matching the host's type is shown; Copy is offered only for item permission.
                case PermissionSettingType.ItemPermission:
                    this.AddItemPermissionRow.Visible = true;
                    this.AddFormPermissionRow.Visible = false;
                    this.AddViewPermissionRow.Visible = false;
                    this.EditViewPermissionRedirectPageSettingRow.Visible = false;
                    this.RelativeColummPermissionRowToViewRow.Visible = false;
                    this.DefaultViewPermssionRow.Visible = false;
                    this.CopyPermissionRow.Visible = true;
                    break;
                case PermissionSettingType.FormPermission:
                    this.AddItemPermissionRow.Visible = false;
                    this.AddFormPermissionRow.Visible = true;
                    this.AddViewPermissionRow.Visible = false;
                    this.EditViewPermissionRedirectPageSettingRow.Visible = false;
                    this.RelativeColummPermissionRowToViewRow.Visible = false;
                    this.DefaultViewPermssionRow.Visible = false;
                    this.CopyPermissionRow.Visible = false;
                    break;
                case PermissionSettingType.ViewPermission:
                    this.AddItemPermissionRow.Visible = false;
                    this.AddFormPermissionRow.Visible = false;
                    this.AddViewPermissionRow.Visible = true;
                    this.EditViewPermissionRedirectPageSettingRow.Visible = true;
                    this.RelativeColummPermissionRowToViewRow.Visible = false;
                    this.DefaultViewPermssionRadioButtons.Visible = true;
                    this.CopyPermissionRow.Visible = false;
                    break;
            }  
        }

        /// <summary>
        /// Values are lowercase "true" and "false"; Convert.ToBoolean accepts them because it
        /// ignores case.
        /// </summary>
        private void InitializeRelativeColumnPermissionToViewList()
        {
            // Remove the default radio bottom item.
            this.RelativeColummPermissionToViewRadioButtons.Items.Clear();
            this.FakeRelativeColummPermissionToViewRadioButtons.Items.Clear();

            // Add enable radio bottom item.
            ListItem EnableItem = new ListItem(PermissionMainControlRes.Enable,
                bool.TrueString.ToLower());
            // The same ListItem objects go into both the real and the fake list, so a selection
            // set on one list's items is also seen by the other.
            this.RelativeColummPermissionToViewRadioButtons.Items.Add(EnableItem);
            this.FakeRelativeColummPermissionToViewRadioButtons.Items.Add(EnableItem);

            // Add disable radio bottom item.
            ListItem DisableItem = new ListItem(PermissionMainControlRes.Disable,
                bool.FalseString.ToLower());
            this.RelativeColummPermissionToViewRadioButtons.Items.Add(DisableItem);
            this.FakeRelativeColummPermissionToViewRadioButtons.Items.Add(DisableItem);

            // Select show as default.
            this.RelativeColummPermissionToViewRadioButtons.SelectedIndex = 0;
            this.FakeRelativeColummPermissionToViewRadioButtons.SelectedIndex = 0;
        }

        /// <summary>
        /// Item values are the enum names, so GetDefaultViewPermissionTypeRadioButtonsState can
        /// parse them back. No item is selected here; until SetData selects one, an empty value
        /// would make that parse throw.
        /// </summary>
        private void InitializeDefaultViewPermissionRadioButtons()
        {
            // Remove the default radio bottom item.
            this.DefaultViewPermssionRadioButtons.Items.Clear();
            this.FakeDefaultViewPermssionRadioButtons.Items.Clear();

            // Add Invisible radio bottom item.
            ListItem InvisibleItem = new ListItem(PermissionMainControlRes.DefaultViewPermssionRadioButtons1_Text,
                Convert.ToString(DefaultViewPermissionType.Invisible));
            this.DefaultViewPermssionRadioButtons.Items.Add(InvisibleItem);
            this.FakeDefaultViewPermssionRadioButtons.Items.Add(InvisibleItem);

            // Add Visible radio bottom item.
            ListItem VisibleItem = new ListItem(PermissionMainControlRes.DefaultViewPermssionRadioButtons2_Text,
                Convert.ToString(DefaultViewPermissionType.Visible));
            this.DefaultViewPermssionRadioButtons.Items.Add(VisibleItem);
            this.FakeDefaultViewPermssionRadioButtons.Items.Add(VisibleItem);
        }

        /// <summary>
        /// Builds one row per part of the host's type, or a single hint row when there are none.
        /// Each row has a name link, a delete button, an enable toggle and a status cell.
        /// </summary>
        private void InitializePermissionPartsTable(PermissionSetting permissionSetting)
        {
            List<PermissionSettingPart> displayPermissionParts = permissionSetting.GetPermissionParts(
                this.pageBase.PermissionSettingType);

            if (displayPermissionParts.Count > 0)
            {
                for (int i = 0; i < displayPermissionParts.Count; ++i)
                {
                    PermissionSettingPart permissionPart = displayPermissionParts[i];
                    // This is the part's position in the full list, not the loop counter. For
                    // example, parts [Item A, Form B, Item C] on an item page give rows for A and
                    // C with indexes 0 and 2.
                    int partIndex = this.permissionSetting.PermissionParts.IndexOf(permissionPart);

                    #region Permission Part Row
                    TableRow permissionPartRow = new TableRow();
                    this.PermissionPartsTable.Rows.Add(permissionPartRow);

                    // Even positions (0, 2, ...) get the ms-alternating class and odd positions
                    // none, so the table starts with a shaded row.
                    if (0 != (i % 2))
                        permissionPartRow.CssClass = string.Empty;
                    else
                        permissionPartRow.CssClass = "ms-alternating";

                    // Part情報表示セル
                    TableCell partNameCell = new TableCell();
                    permissionPartRow.Cells.Add(partNameCell);
                    partNameCell.CssClass = "ms-vb2";

                    #region Render part name to a linkbutton
                    LinkButton partNameLinkButton = new LinkButton();
                    partNameCell.Controls.Add(partNameLinkButton);
                    // The ID encodes the index as the key plus the part's index in the full list.
                    // EditPermissionButton_Click parses it back, so the ID must be unique and
                    // stable across postbacks.
                    partNameLinkButton.ID = string.Format("{0}{1}", EditPermissionButtonKey, partIndex.ToString());
                    partNameLinkButton.Text = permissionPart.Name;
                    partNameLinkButton.Click += new EventHandler(EditPermissionButton_Click);
                    // Without a valid license, the part name is still shown but cannot be clicked
                    // to post back.
                    partNameLinkButton.Enabled = this.licenseUtil.LicenseValid;
                    #endregion

                    // Delete button cell.
                    TableCell editButtonCell = new TableCell();
                    permissionPartRow.Cells.Add(editButtonCell);
                    editButtonCell.CssClass = "ms-vb2";

                    #region Render delete button
                    Button editButton = new Button();
                    editButtonCell.Controls.Add(editButton);
                    editButton.CssClass = "ms-ButtonHeightWidth";
                    // This button deletes the part; its ID prefix routes the click to
                    // DeletePermissionButton_Click.
                    editButton.ID = string.Format("{0}{1}", DeletePermissionButtonKey, partIndex.ToString());
                    editButton.Text = PermissionMainControlRes.DeletePermissionButtonText;
                    editButton.ToolTip = PermissionMainControlRes.DeletePermissionButtonToolTip;
                    editButton.Click += new EventHandler(DeletePermissionButton_Click);
                    // Declining the confirm dialog makes the onclick return false, which cancels
                    // the postback. The dialog is removed when the license disables the button.
                    editButton.OnClientClick = string.Format(
                        "javascript:return confirm('{0}')", PermissionMainControlRes.DeletePermissionButtonWarning);
                    editButton.Enabled = this.licenseUtil.LicenseValid;
                    if (!this.licenseUtil.LicenseValid)
                        editButton.OnClientClick = string.Empty;
                    #endregion

                    // Enable/disable button cell.
                    TableCell deleteButtonCell = new TableCell();
                    permissionPartRow.Cells.Add(deleteButtonCell);
                    deleteButtonCell.CssClass = "ms-vb2";

                    #region Render enable/disable button
                    Button deleteButton = new Button();
                    deleteButtonCell.Controls.Add(deleteButton);
                    deleteButton.CssClass = "ms-ButtonHeightWidth";
                    // This button toggles the part; its label and tooltip depend on the part's
                    // current Enabled state.
                    deleteButton.ID = string.Format("{0}{1}", EnablePermissionPartButtonKey, partIndex.ToString());
                    if (permissionPart.Enabled)
                    {
                        deleteButton.Text = PermissionMainControlRes.EnablePermissionPartButton_Text;
                        deleteButton.ToolTip = PermissionMainControlRes.EnablePermissionPartButton_Tootip;
                    }
                    else
                    {
                        deleteButton.Text = PermissionMainControlRes.EnablePermissionPartButton_Text1;
                        deleteButton.ToolTip = PermissionMainControlRes.EnablePermissionPartButton_Tootip1;
                    }
                    deleteButton.Click += new EventHandler(EnablePermissionPartButton_Click);
                    deleteButton.Enabled = this.licenseUtil.LicenseValid;
                    #endregion

                    // Add status.
                    TableCell addStatusCell = new TableCell();
                    permissionPartRow.Cells.Add(addStatusCell);

                    #region Render status.
                    Label addStatusLabel = new Label();
                    addStatusCell.Controls.Add(addStatusLabel);
                    addStatusCell.CssClass = "ms-vb2";
                    // Enabled parts show a styled label, while disabled parts get plain text set
                    // on the cell.
                    if (permissionPart.Enabled)
                    {
                        addStatusLabel.Text = PermissionMainControlRes.Enabled;
                        addStatusLabel.CssClass = "ms-featurestatustext";
                    }
                    else
                        addStatusCell.Text = PermissionMainControlRes.Disabled;
                    #endregion
                    #endregion
                }
            }
            else
            {
                // Build an empty hint row.
                TableRow emptyHint = this.GetPermissionPartTableEmptyHintRow();
                this.PermissionPartsTable.Rows.Add(emptyHint);
            }
        }

        /// <summary>
        /// Hint row shown when no part of the host's type exists. Its single cell spans five
        /// columns and is 50 pixels high.
        /// </summary>
        private TableRow GetPermissionPartTableEmptyHintRow()
        {
            TableRow emptyHint = new TableRow();
            TableCell emptyHintCell = new TableCell();
            emptyHint.Cells.Add(emptyHintCell);
            emptyHintCell.Height = Unit.Pixel(50);
            emptyHintCell.CssClass = "ms-vb2";
            emptyHintCell.ColumnSpan = 5;
            emptyHintCell.Text = PermissionMainControlRes.HintCell_Text;

            return emptyHint;
        }

        /// <summary>
        /// Values are "True" and "False", so GetPermissionState can convert them and SetData can
        /// select them from Convert.ToString of a bool. Enable stays selected until SetData
        /// overrides it.
        /// </summary>
        private void InitializeEnablePermissionList()
        {
            // Remove the default radio bottom item.
            this.EnablePermissionList.Items.Clear();

            // Add enable radio bottom item.
            ListItem EnableItem = new ListItem(PermissionMainControlRes.Enable, bool.TrueString);
            this.EnablePermissionList.Items.Add(EnableItem);

            // Add disable radio bottom item.
            ListItem DisableItem = new ListItem(PermissionMainControlRes.Disable, bool.FalseString);
            this.EnablePermissionList.Items.Add(DisableItem);

            // Select show as default.
            this.EnablePermissionList.SelectedIndex = 0;
        }

        /// <summary>
        /// For FormPermission, the query holds the enum's integer value under
        /// PermissionPartTypeKey, and the target page is ColumnViewPermissionPartForm.
        /// </summary>
        private static string GetAddPermissionPartRedirectUrl(PermissionSettingType permissionPartType)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(ProjectGlobal.PermissionPartTypeKey, Convert.ToString((int)permissionPartType));

            string formName = GetPermissionPartFormName(permissionPartType);
            return UrlUtility.MakeUrl(formName, parameters);
        }

        /// <summary>
        /// Form and view parts share one form. None, or any other value, gives an empty name.
        /// </summary>
        private static string GetPermissionPartFormName(PermissionSettingType permissionSettingType)
        {
            string formName = string.Empty;
            switch (permissionSettingType)
            {
                case PermissionSettingType.ItemPermission:
                    formName = PermissionPartForm.PageName;
                    break;
                case PermissionSettingType.FormPermission:
                    formName = ColumnViewPermissionPartForm.PageName;
                    break;
                case PermissionSettingType.ViewPermission:
                    formName = ColumnViewPermissionPartForm.PageName;
                    break;
            }

            return formName;
        }

        /// <summary>
        /// Unlike the add URL, this one passes only the part's Guid, under
        /// PermissionPartForm.PartId.
        /// </summary>
        private string GetEditPermissionPartRedirectUrl(Guid partID, PermissionSettingType permissionSettingType)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(PermissionPartForm.PartId, partID.ToString());

            string formName = GetPermissionPartFormName(permissionSettingType);
            return UrlUtility.MakeUrl(formName, parameters);
        }

        /// <summary>
        /// Reads "True" or "False". An empty selection would make Convert.ToBoolean throw; the
        /// default selection set in InitializeEnablePermissionList keeps one item selected.
        /// </summary>
        private bool GetPermissionState()
        {
            return Convert.ToBoolean(this.EnablePermissionList.SelectedValue);
        }

        /// <summary>
        /// Parses the lowercase "true"/"false" item values into a bool.
        /// </summary>
        private bool GetRelativeColummPermissionToViewState()
        {
            return Convert.ToBoolean(this.RelativeColummPermissionToViewRadioButtons.SelectedValue);
        }

        /// <summary>
        /// Enum.Parse is called without ignoreCase, so the selected value must match the enum name
        /// exactly.
        /// </summary>
        private DefaultViewPermissionType GetDefaultViewPermissionTypeRadioButtonsState()
        {
            return (DefaultViewPermissionType)Enum.Parse(
                typeof(DefaultViewPermissionType), this.DefaultViewPermssionRadioButtons.SelectedValue);
        }

        /// <summary>
        /// Copies the radio state into the stored setting. The enable flag comes from the list, the
        /// relative column flag is set to true whatever is selected, and the default view type goes
        /// through SetDefaultViewPermissionType. Copy, import and the redirect page setting handler
        /// redirect without calling it.
        /// </summary>
        private void CollectCurrentState()
        {
            this.permissionSetting.Enabled = GetPermissionState();
            this.permissionSetting.RelativeColummPermissionToView = true;
            this.permissionSetting.SetDefaultViewPermissionType(GetDefaultViewPermissionTypeRadioButtonsState());
        }

        /// <summary>
        /// Compares against the IDs of the Form and Item add buttons. Any other ID, including the
        /// View add button's, yields ViewPermission.
        /// </summary>
        private PermissionSettingType GetPermissionSettingTypeByAddButtonID(string addButtonID)
        {
            PermissionSettingType permissionSettingType = PermissionSettingType.None;
            if (addButtonID == this.AddFormPermissionButton.ID)
                permissionSettingType = PermissionSettingType.FormPermission;
            else if (addButtonID == this.AddItemPermissionButton.ID)
                permissionSettingType = PermissionSettingType.ItemPermission;
            else
                permissionSettingType = PermissionSettingType.ViewPermission;

            return permissionSettingType;
        }

        /// <summary>
        /// Collects the names of the assignment's role definitions, leaving out those of type
        /// Guest. An assignment with only Guest bindings returns an empty list.
        /// </summary>
        private List<string> GetRoleNamesFromAssignment(SPRoleAssignment roleAssignment)
        {
            List<string> roleNames = new List<string>();
            foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
            {
                if (roleDefinition.Type == SPRoleType.Guest)
                    continue;
                roleNames.Add(roleDefinition.Name);
            }
            return roleNames;
        }
        #endregion

        #region Static Members
        /// <summary>
        /// Turns logins into a comma-separated display string: a user gives its display name, a
        /// group gives its name in braces, and anything else gives the raw login. For example, a
        /// group "Owners" and an unresolved login "x", with containAnonymous set, give "{Owners},
        /// x, [" plus the anonymous text and "]". An empty list without anonymous gives an empty
        /// string.
        /// </summary>
        internal static string FormatPeoples(SPWeb web, List<string> peoples, bool containAnonymous)
        {
            List<string> peopleNames = new List<string>();
            foreach (string login in peoples)
            {
                SPPrincipal principal = PeopleUtility.EnsurePeople(web, login);
                if (principal is SPUser)
                {
                    peopleNames.Add(principal.Name);
                }
                else if (principal is SPGroup)
                {
                    peopleNames.Add("{" + principal.Name + "}");
                }
                else
                {
                    // A null result, or a principal that is neither a user nor a group, falls back
                    // to the login string itself.
                    peopleNames.Add(login);
                }
            }
            if (containAnonymous)
            {
                peopleNames.Add(string.Format("[{0}]", PermissionMainControlRes.AnonymousUser));
            }
            return string.Join(", ", peopleNames.ToArray());
        }

        /// <summary>
        /// Wraps each field name in brackets: ["Author", "Editor"] gives "[Author], [Editor]", and
        /// an empty list gives an empty string.
        /// </summary>
        internal static string FormatPeopleFields(List<string> peopleFieldNames)
        {
            List<string> fieldNames = new List<string>();
            foreach (string peopleFieldName in peopleFieldNames)
            {
                fieldNames.Add(string.Format("[{0}]", peopleFieldName));
            }
            return string.Join(", ", fieldNames.ToArray());
        }
        #endregion

        #region View

        /// <summary>
        /// Serializable pair of a panel ID and its content text; both start as an empty string
        /// rather than null.
        /// </summary>
        [Serializable]
        public class CallBackData
        {
            private string displayContentPanelID = string.Empty;
            public string DisplayContentPanelID
            {
                get { return this.displayContentPanelID; }
                set { this.displayContentPanelID = value; }
            }
            private string displayContent = string.Empty;
            public string DisplayContent
            {
                get { return this.displayContent; }
                set { this.displayContent = value; }
            }
        }
        
        /// <summary>
        /// Enables the editing controls only with a valid license. When the license is invalid, it
        /// also clears the import and export client handlers set in OnLoad, which works because
        /// this method runs later in the page cycle. The warning label is hidden in either case.
        /// </summary>
        private void VerifyLicense()
        {
            this.AddItemPermissionButton.Enabled = licenseUtil.LicenseValid;
            this.AddFormPermissionButton.Enabled = licenseUtil.LicenseValid;
            this.AddViewPermissionButton.Enabled = licenseUtil.LicenseValid;
            this.CopyPermissionButton.Enabled = licenseUtil.LicenseValid;
            this.EditViewPermissionRedirectPageSettingButton.Enabled = licenseUtil.LicenseValid;

            this.WarningLabel.Visible = false;
            if (!licenseUtil.LicenseValid)
            {
                this.ImportButton.Attributes["onclick"] = string.Empty;
                this.ImportButton.Enabled = false;

                this.ExportButton.Attributes["onclick"] = string.Empty;
                // ExportButton is an HTML input control, so it is turned off through Disabled
                // rather than Enabled.
                this.ExportButton.Disabled = true;
            }

            this.RelativeColummPermissionToViewRadioButtons.Enabled = licenseUtil.LicenseValid;
            this.FakeRelativeColummPermissionToViewRadioButtons.Enabled = licenseUtil.LicenseValid;
            this.DefaultViewPermssionRadioButtons.Enabled = licenseUtil.LicenseValid;
            this.FakeDefaultViewPermssionRadioButtons.Enabled = licenseUtil.LicenseValid;
        }

        /// <summary>
        /// Fills all resource texts. The enable-permission, parts description and license labels
        /// change with the host's type, and None leaves them untouched.
        /// </summary>
        private void SetUIText()
        {
            this.RelativeColummPermissionRowToViewTitleLabel.Text =
                PermissionMainControlRes.RelativeColummPermissionRowToViewTitleLabel_Text;
            this.RelativeColummPermissionRowToViewDescriptionLabel.Text =
                PermissionMainControlRes.RelativeColummPermissionRowToViewDescriptionLabel_Text;
            this.RelativeColummPermissionRowToViewLabel.Text =
                PermissionMainControlRes.RelativeColummPermissionRowToViewLabel_Text;
            this.DefaultViewPermssionTitleLabel.Text = 
                PermissionMainControlRes.DefaultViewPermssionTitleLabel_Text;
            this.DefaultViewPermssionDescriptionLabel.Text =
                PermissionMainControlRes.DefaultViewPermssionDescriptionLabel_Text;
            this.DefaultViewPermssionLabel.Text =
                PermissionMainControlRes.DefaultViewPermssionLabel_Text;
            this.PermissionPartTitleLabel.Text = PermissionMainControlRes.PermissionPartsTitle;
            this.EditPartHeaderCell.Text = PermissionMainControlRes.EditPartHeaderCell_Text;
            this.DeletePartHeaderCell.Text = PermissionMainControlRes.DeletePartHeaderCell_Text;
            this.EnablePartHeaderCell.Text = PermissionMainControlRes.EnablePartHeaderCell_Text;
            this.PartStateHeaderCell.Text = PermissionMainControlRes.PartStateHeaderCell_Text;
            this.AddItemPermissionButton.Text = PermissionMainControlRes.AddItemPermissionButton_Text;
            this.AddFormPermissionButton.Text = PermissionMainControlRes.AddFormPermissionButton_Text;
            this.AddViewPermissionButton.Text = PermissionMainControlRes.AddViewPermissionButton_Text;
            this.EditViewPermissionRedirectPageSettingButton.Text = 
                PermissionMainControlRes.EditViewPermissionRedirectPageSettingButton_Text;
            this.CopyPermissionButton.Text = PermissionMainControlRes.CopyPermissionButton_Text;

            this.DataMigrationTitleLabel.Text = PermissionMainControlRes.DataMigrationTitleLabelText;
            this.DataMigrationDescriptionLabel.Text = PermissionMainControlRes.DataMigrationDescriptionLabelText;
            this.ImportButton.Text = PermissionMainControlRes.ImportButton_Text;
            this.ExportButton.Value = PermissionMainControlRes.ExportButton_Text;

            this.WarningLabel.Text = PermissionMainControlRes.WarningLabel_Text;

            this.LicenseTitleLabel.Text = PermissionMainControlRes.LicenseTitle;
            this.LicenseLink.Text = licenseUtil.LicenseManagementMessage;
            this.LicenseLink.Target = "_blank";
            this.LicenseLink.NavigateUrl = licenseUtil.LicensePageUrl;

            this.AssignPermissionTitleLabel.Text = PermissionMainControlRes.AssignPermissionTitleLabel_Text;
            this.AssignPermissionDescriptionLabel.Text = PermissionMainControlRes.AssignPermissionDescriptionLabel_Text;
            this.AssignPermissionCheckBox.Text = PermissionMainControlRes.AssignPermissionCheckBox_Text;
            // Clicking the checkbox calls a client function with the checkbox's own client ID and
            // a confirm message.
            this.AssignPermissionCheckBox.Attributes["onclick"] = string.Format(
                "BS_PU_EnableRedirectPageSetting('{0}', '{1}')", this.AssignPermissionCheckBox.ClientID,
                PermissionMainControlRes.AssignPermissionCheckBox_ConfirmMessage);

            switch (this.pageBase.PermissionSettingType)
            {
                case PermissionSettingType.None:
                    break;
                case PermissionSettingType.ItemPermission:
                    this.EnablePermissionTitleLabel.Text = PermissionMainControlRes.EnablePermissionTitleLabel_ItemPermission;
                    this.EnablePermissionDescriptionLabel.Text =
                        PermissionMainControlRes.EnablePermissionDescriptionLabel_Text_ItemPermission;
                    this.EnablePermissionLabel.Text =
                        PermissionMainControlRes.EnablePermissionLabel_Text_ItemPermission;
                    this.PermissionPartDescriptionLabel.Text =
                        PermissionMainControlRes.PermissionPartsDescription_Text_ItemPermission;
                    this.LicenseDescriptionLabel.Text =
                        PermissionMainControlRes.LicenseDescription_ItemPermission;
                    break;
                case PermissionSettingType.FormPermission:
                    this.EnablePermissionTitleLabel.Text = PermissionMainControlRes.EnablePermissionTitleLabel_ColumnPermission;
                    this.EnablePermissionDescriptionLabel.Text =
                        PermissionMainControlRes.EnablePermissionDescriptionLabel_Text_ColumnPermission;
                    this.EnablePermissionLabel.Text =
                        PermissionMainControlRes.EnablePermissionLabel_Text_ColumnPermission;
                    this.PermissionPartDescriptionLabel.Text =
                        PermissionMainControlRes.PermissionPartsDescription_Text_ColumnPermission;
                    this.LicenseDescriptionLabel.Text =
                        PermissionMainControlRes.LicenseDescription_ColumnPermission;
                    break;
                case PermissionSettingType.ViewPermission:
                    this.EnablePermissionTitleLabel.Text = PermissionMainControlRes.EnablePermissionTitleLabel_ViewPermission;
                    this.EnablePermissionDescriptionLabel.Text =
                        PermissionMainControlRes.EnablePermissionDescriptionLabel_Text_ViewPermission;
                    this.EnablePermissionLabel.Text =
                        PermissionMainControlRes.EnablePermissionLabel_Text_ViewPermission;
                    this.PermissionPartDescriptionLabel.Text =
                        PermissionMainControlRes.PermissionPartsDescription_Text_ViewPermission;
                    this.LicenseDescriptionLabel.Text =
                        PermissionMainControlRes.LicenseDescription_ViewPermission;
                    break;
            }  
        }

        /// <summary>
        /// Registers the script file once. It then registers a startup script that sets the license
        /// flag and runs the assign-panel and enable/disable functions each time the page loads.
        /// </summary>
        private void RegisterJavascript()
        {
            Type csType = this.GetType();

            string eventControlKey = PermissionMainControlJS;
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(csType, eventControlKey))
            {
                string eventJavascriptName = UrlUtility.MakeSuffixedJavascriptUrl(PermissionMainControlJS,
                    System.Reflection.Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(csType, eventControlKey, eventJavascriptName);
            }

            string isLicenseEnabledJS = string.Format("ElriFen_PU_LicenseEnabled = {0};",
                this.licenseUtil.LicenseValid.ToString().ToLower());

            string enableAssignPermissionJavascript = GetEnableAssignPermissionJavascript();            
            string enableOrDisableJavascript = GetEnableOrDisableElementsScript();

            // The script text also serves as its registration key, so identical text is registered
            // only once per request.
            string enableJSkey = string.Format("{0} {1} {2}", 
                isLicenseEnabledJS, enableAssignPermissionJavascript, enableOrDisableJavascript);
            if (!Page.ClientScript.IsStartupScriptRegistered(csType, enableJSkey))
            {
                // Execute script when loaded each time.
                Page.ClientScript.RegisterStartupScript(csType, enableJSkey, enableJSkey, true);
            }
        }
        
        /// <summary>
        /// Called from OnLoad. Each enable radio item gets the same two functions as the startup
        /// script, export opens the download window, and import returns the client function's
        /// result to decide whether the postback happens.
        /// </summary>
        private void RegisterJavascriptEvents()
        {
            string enableAssignPermissionJavascript = GetEnableAssignPermissionJavascript();

            // Register checkbox event.
            string enableOrDisableJavascript = GetEnableOrDisableElementsScript() ;

            foreach (ListItem item in this.EnablePermissionList.Items)
            {
                item.Attributes.Add("onclick", string.Format("{0} {1}", enableAssignPermissionJavascript, 
                    enableOrDisableJavascript));
            }

            // Register export button event.
            this.ExportButton.Attributes["onclick"] = GetOpenDownloadWindowScript();

            // Register import button javascript.
            this.ImportButton.Attributes["onclick"] = string.Format("javascript:return SharPointBoost_PU_ImportData({0}, " +
                "'{1}', '{2}');", this.ImportDataHiddenField.ClientID, 
                (int)this.pageBase.PermissionSettingType,
                ProjectGlobal.GetSuffixIdentifier(System.Reflection.Assembly.GetExecutingAssembly()));
        }

        /// <summary>
        /// Passes the radio list's UniqueID, which is the name shared by its radio inputs, together
        /// with the client IDs of the two assign panels.
        /// </summary>
        private string GetEnableAssignPermissionJavascript()
        {
            return string.Format("BS_PU_EnableAssignPermission('{0}', '{1}', '{2}');", this.EnablePermissionList.UniqueID,
                this.AssignPermissionPanel.ClientID, this.AssignPermissionTitlePanel.ClientID);
        }

        /// <summary>
        /// Passes seven arguments: the enable list's name and the client IDs of the real and fake
        /// radio lists and of the parts and data migration cells.
        /// </summary>
        private string GetEnableOrDisableElementsScript()
        {
            return string.Format("ElriFen_PU_EnableOrDisableElements('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}');",
                    this.EnablePermissionList.UniqueID, this.RelativeColummPermissionToViewRadioButtons.ClientID,
                    this.FakeRelativeColummPermissionToViewRadioButtons.ClientID, this.DefaultViewPermssionRadioButtons.ClientID,
                    this.FakeDefaultViewPermssionRadioButtons.ClientID, this.PermissionPartsCell.ClientID,
                    this.DataMigrationCell.ClientID);
        }

        /// <summary>
        /// The two hidden field IDs are inserted without quotes, and the two radio list IDs are
        /// quoted.
        /// </summary>
        private string GetOpenDownloadWindowScript()
        {
            return string.Format("SharPointBoost_PU_OpenDownloadWindow({0}, {1}, '{2}', '{3}');",
                this.ExportDataHiddenField.ClientID, this.FileNameHiddenField.ClientID,
                this.RelativeColummPermissionToViewRadioButtons.ClientID, this.DefaultViewPermssionRadioButtons.ClientID);
        }

        /// <summary>
        /// Deserializes the XML, passes the current setting to the imported object's Clone, then
        /// reloads the form. Any exception raised in the block is caught, so the request carries on
        /// without the redirect.
        /// </summary>
        private void InternalImportPermissionSetting(string settingDataXml)
        {
            try
            {
                PermissionSetting permissionSetting = XmlSerializerT<PermissionSetting>.Deserialize(settingDataXml);
                permissionSetting.Clone(this.permissionSetting);
                
                this.pageBase.Redirect(this.pageBase.FormName);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ICallbackEventHandler Members
        /// <summary>
        /// Always returns an empty string to the client callback.
        /// </summary>
        public string GetCallbackResult()
        {
            return string.Empty;
        }

        /// <summary>
        /// Stores the argument as a row number. Convert.ToInt32 gives 0 for null and throws for
        /// text that is not numeric.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            this.displayRowNumber = Convert.ToInt32(eventArgument);
        }
        #endregion
    }
}
