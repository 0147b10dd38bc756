/*
 * Builds and round-trips the per-view permission table in a list's settings page.
 * InitializeControl first adds one row per eligible view, holding a title, an access-level
 * drop-down, a hide-action-menu control and a datasheet checkbox; each is stored in a dictionary
 * keyed by view ID. SetData then loads a ViewPermissionSetting into those controls, and
 * CollectData rebuilds the setting from them. So InitializeControl must run before either of the
 * other two. At PreRender the control sets its header texts and registers client script that ties
 * each datasheet checkbox to its drop-down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

using ElriFen.License;
using ElriFen.Util;
using ElriFen.Web;
using System.Reflection;
using System.Web.UI.HtmlControls;

/**********************************ここから変更禁止**********************************/
namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Control for view permission setting.
    /// </summary>
    public partial class ViewPermissionControl : UserControl
    {
        /// <summary>
        /// The four dictionaries share the same view ID keys, all filled together in
        /// InitializeControl; the other methods still test ContainsKey before reading.
        /// </summary>
        private Dictionary<Guid, HideActionMenuControl> hideActionSettingControlDic = new Dictionary<Guid, HideActionMenuControl>();
        private Dictionary<Guid, DropDownList> accessTypeDropDownDic = new Dictionary<Guid, DropDownList>();
        private Dictionary<Guid, CheckBox> editInDataSheetViewCheckBoxDic = new Dictionary<Guid, CheckBox>();
        private Dictionary<Guid, String> viewTitleDic = new Dictionary<Guid, String>();

        /// <summary>
        /// The list being configured.
        /// </summary>
        private SPList currentList;

        /// <summary>
        /// RelinkToolBar template name
        /// </summary>
        private static readonly String RelinkViewToolBarTemplate = "RelinkToolBar";

        /// <summary>
        /// View permission control javascript name
        /// </summary>
        public static readonly string ViewPermissionControlJS = "ViewPermissionControl.js";

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="list">The list.</param>
        public void InitializeControl(SPList list)
        {
            // Kept so the list is available after initialization; the hide-action controls receive
            // the list directly as well.
            currentList = list;

            //// Context Menu
            ActionContextMenu.InitializeControl(currentList);

            // Columns
            foreach (SPView view in currentList.Views)
            {
                // Filters out views that must not get a permission row; see
                // CanBeAssignViewPermissionView.
                if (!CanBeAssignViewPermissionView(view))
                {
                    continue;
                }

                // Rows are created in code, so they have to be rebuilt in the same order on every
                // request for posted values to bind back to them.
                TableRow row = new TableRow();
                ViewPermissionTable.Rows.Add(row);

                // View title
                TableCell viewTitleCell = new TableCell();
                row.Cells.Add(viewTitleCell);
                viewTitleCell.CssClass = "ms-vb2";
                viewTitleCell.Text = view.Title;
                // Dictionary.Add throws ArgumentException if the same view ID appears twice;
                // CollectData later reads the title from here to name the saved unit.
                this.viewTitleDic.Add(view.ID, view.Title);

                // Access Type
                TableCell accessTypeCell = new TableCell();
                row.Cells.Add(accessTypeCell);
                accessTypeCell.CssClass = "ms-vb2";
                DropDownList accessTypeDropDown = new DropDownList();
                accessTypeCell.Controls.Add(accessTypeDropDown);
                this.accessTypeDropDownDic.Add(view.ID, accessTypeDropDown);
                // Fills the three access-level items; SetData and
                // SetAccessTypeDropDownListDefaultValue can select a value only after this.
                this.InitializeAccessTypeDropDowns(accessTypeDropDown);

                // Hide action menu
                TableCell hideActionMenuCell = new TableCell();
                row.Cells.Add(hideActionMenuCell);
                hideActionMenuCell.CssClass = "ms-vb2";
                HideActionMenuControl hideActionControl = this.LoadControl(HideActionMenuControl.ControlName) as HideActionMenuControl;
                hideActionMenuCell.Controls.Add(hideActionControl);
                // Every row's hide-action control shares the single ActionContextMenu set up
                // above.
                hideActionControl.InitializeControl(list, this.ActionContextMenu);
                this.hideActionSettingControlDic.Add(view.ID, hideActionControl);

                // Edit in datasheet view
                TableCell editInDataSheetViewCell = new TableCell();
                row.Cells.Add(editInDataSheetViewCell);
                editInDataSheetViewCell.CssClass = "ms-vb2";
                CheckBox editInDataSheetViewCheckBox = new CheckBox();
                editInDataSheetViewCell.Controls.Add(editInDataSheetViewCheckBox);
                this.editInDataSheetViewCheckBoxDic.Add(view.ID, editInDataSheetViewCheckBox);

                // The client-side change handler receives the checkbox's ClientID, which lets it
                // update the checkbox of the same row when the access level changes.
                accessTypeDropDown.Attributes["onchange"] = string.Format(
                    "ElriFen_PermissionBoost_OnAccessTypeDropDownListChange(event, {0});",
                    editInDataSheetViewCheckBox.ClientID);
            }
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="viewPermissionSetting">View permission setting.</param>
        public void SetData(SPList list, ViewPermissionSetting viewPermissionSetting)
        {
            // Defaults go first so that views with no saved unit still show a level; the loop
            // below then overrides the views that have one.
            this.SetAccessTypeDropDownListDefaultValue(viewPermissionSetting);
            foreach (ViewPermissionSettingUnit viewPermissionUnit in viewPermissionSetting.ViewPermissionUnits)
            {
                // Skips units whose view no longer exists in the list, whether looked up by ID or
                // by name.
                SPView targetView = viewPermissionUnit.GetView(list);
                if (targetView != null)
                {
                    // Matching is done again by view title, not by the stored ViewID. If the title
                    // is not found, Guid.Empty comes back, no dictionary has that key, and the
                    // unit is ignored.
                    Guid viewGuid = this.GetRealViewID(list, viewPermissionUnit);
                    if (this.accessTypeDropDownDic.ContainsKey(viewGuid))
                    {
                        var accessTypeDropDownList = this.accessTypeDropDownDic[viewGuid];
                        // The stored level becomes its integer string, for example Invisible
                        // becomes its numeric value as text. That text must equal one of the three
                        // item values set in InitializeAccessTypeDropDowns.
                        accessTypeDropDownList.SelectedValue = Convert.ToString((int)viewPermissionUnit.PermissionLevel);
                    }

                    if (this.hideActionSettingControlDic.ContainsKey(viewGuid))
                    {
                        var hideActionSettingControl = this.hideActionSettingControlDic[viewGuid];
                        hideActionSettingControl.SetData(viewPermissionUnit.HideActionSetting);
                    }

                    if (this.editInDataSheetViewCheckBoxDic.ContainsKey(viewGuid))
                    {
                        var editInDataSheetViewCheckBox = this.editInDataSheetViewCheckBoxDic[viewGuid];
                        editInDataSheetViewCheckBox.Checked = viewPermissionUnit.DisableEditInDataSheetMenu;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the data.
        /// </summary>
        /// <param name="viewPermissionSetting">View permission setting.</param>
        /// <returns>Is collect successful</returns>
        public bool CollectData(ViewPermissionSetting viewPermissionSetting)
        {
            // The saved units are rebuilt from scratch, so any unit whose view has no row in the
            // table is dropped.
            viewPermissionSetting.ViewPermissionUnits.Clear();

            // Iterates over the hide-action dictionary's keys. One unit is produced per displayed
            // row.
            foreach (Guid viewGuid in this.hideActionSettingControlDic.Keys)
            {
                ViewPermissionSettingUnit viewPermissionSettingUnit = new ViewPermissionSettingUnit();
                viewPermissionSettingUnit.ViewID = viewGuid;
                if (this.viewTitleDic.ContainsKey(viewGuid))
                {
                    viewPermissionSettingUnit.ViewName = this.viewTitleDic[viewGuid];
                }

                HideActionMenuControl hideActionMenuControl = this.hideActionSettingControlDic[viewGuid];
                // The controls write straight into the new unit's own HideActionSetting instance.
                hideActionMenuControl.CollectData(viewPermissionSettingUnit.HideActionSetting);

                if (this.accessTypeDropDownDic.ContainsKey(viewGuid))
                {
                    var accessTypeDropDown = this.accessTypeDropDownDic[viewPermissionSettingUnit.ViewID];
                    // Enum.Parse accepts the numeric string stored as the item value; "2", for
                    // example, parses to the member whose value is 2.
                    viewPermissionSettingUnit.PermissionLevel = (PermissionLevel)Enum.Parse(typeof(PermissionLevel), accessTypeDropDown.SelectedValue);
                }

                if (this.editInDataSheetViewCheckBoxDic.ContainsKey(viewGuid))
                {
                    // For Invisible and Read the datasheet-edit menu is always disabled, whatever
                    // the checkbox shows; only ReadAndWrite takes the checkbox state.
                    if (viewPermissionSettingUnit.PermissionLevel == PermissionLevel.Invisible || viewPermissionSettingUnit.PermissionLevel == PermissionLevel.Read)
                    {
                        viewPermissionSettingUnit.DisableEditInDataSheetMenu = true;
                    }
                    else
                    {
                        var editInDataSheetViewCheckBox = this.editInDataSheetViewCheckBoxDic[viewPermissionSettingUnit.ViewID];
                        viewPermissionSettingUnit.DisableEditInDataSheetMenu = editInDataSheetViewCheckBox.Checked;
                    }
                }

                viewPermissionSetting.ViewPermissionUnits.Add(viewPermissionSettingUnit);
            }

            // No validation is done, so the result is always true.
            return true;
        }
        #region Event handler

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="T:System.EventArgs"/> object that contains the event data.
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="T:System.EventArgs"/> object that contains the event data.
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            // Texts are set at PreRender, so resource strings overwrite any header text set
            // earlier in the page life cycle.
            SetUIText();
            this.RegisterJavascript();
        }
        #endregion

        #region Control Method
        /// <summary>
        /// Sets the UI text.
        /// </summary>
        private void SetUIText()
        {
            this.ViewPermissionLabel.Text = ViewPermissionControlRes.ViewPermissionLabel_Text;
            this.ViewNameHeaderCell.Text = ViewPermissionControlRes.ViewNameHeaderCell_Text;
            this.AccessHeaderCell.Text = ViewPermissionControlRes.AccessHeaderCell_Text;
            this.ActionMenuHeaderCell.Text = ViewPermissionControlRes.ActionMenuHeaderCell_Text;
            this.EditDataSheetViewHeaderCell.Text = ViewPermissionControlRes.EditDataSheetViewHeaderCell_Text;
        }

        /// <summary>
        /// Registers the javascript.
        /// </summary>
        private void RegisterJavascript()
        {
            Type csType = this.GetType();
            string jsKey = ProjectGlobal.ContextMenuJS;
            // The include is keyed by this control's type and the context menu script name, so
            // several instances on one page emit it only once.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(csType, jsKey))
            {
                string jsPath = UrlUtility.MakeSuffixedJavascriptUrl(ProjectGlobal.ContextMenuJS, Assembly.GetExecutingAssembly());
                Page.ClientScript.RegisterClientScriptInclude(csType, jsKey, jsPath);
            }

            // The checkbox-state startup script is built here, after all rows exist, so every
            // drop-down and checkbox pair has its final ClientID.
            InitializeEditInDataSheetViewCheckBoxState();
        }

        /// <summary>
        /// Whether the specified view can be assigned view permission view
        /// Cannot assign lookup relink view
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>Is can</returns>
        private static bool CanBeAssignViewPermissionView(SPView view)
        {
            bool canBeAssign = false;
            // In an XMLForm list, a view using the RelinkToolBar toolbar is always eligible, even
            // if it is hidden or personal.
            if (view.ParentList.BaseTemplate == SPListTemplateType.XMLForm && view.ToolbarTemplateName == RelinkViewToolBarTemplate)
            {
                canBeAssign = true;
            }
            else
            {
                // Every other view must be public and not hidden.
                canBeAssign = !view.Hidden && !view.PersonalView;
            }

            return canBeAssign;
        }

        /// <summary>
        /// Initializes the access type drop downs.
        /// </summary>
        /// <param name="dropDownList">The drop down list.</param>
        private void InitializeAccessTypeDropDowns(DropDownList dropDownList)
        {
            // Items are added in the order Read, Invisible, ReadAndWrite. Each item's value is the
            // enum's integer as a string, which is the form SetData selects and CollectData
            // parses.
            dropDownList.Items.Clear();
            ListItem readableListItem = new ListItem(ViewPermissionControlRes.ReadOnly, Convert.ToString((int)PermissionLevel.Read));
            dropDownList.Items.Add(readableListItem);

            ListItem invisibleListItem = new ListItem(ViewPermissionControlRes.Invisible, Convert.ToString((int)ElriFen.PermissionBoost.PermissionLevel.Invisible));
            dropDownList.Items.Add(invisibleListItem);

            ListItem writeableListItem = new ListItem(ViewPermissionControlRes.FullAccess, Convert.ToString((int)ElriFen.PermissionBoost.PermissionLevel.ReadAndWrite));
            dropDownList.Items.Add(writeableListItem);
        }

        /// <summary>
        /// Sets the access type drop down list default value.
        /// </summary>
        /// <param name="viewPermissionSetting">View permission setting.</param>
        private void SetAccessTypeDropDownListDefaultValue(ViewPermissionSetting viewPermissionSetting)
        {
            // A default of Invisible gives new or unsaved views the Invisible level; a default of
            // Visible gives them ReadAndWrite instead.
            string defaultValue = Convert.ToString((int)PermissionLevel.Invisible);
            if (viewPermissionSetting.DefaultViewPermissionType == DefaultViewPermissionType.Visible)
            {
                defaultValue = Convert.ToString((int)PermissionLevel.ReadAndWrite);
            }

            foreach (DropDownList accessTypeDropDownList in this.accessTypeDropDownDic.Values)
            {
                try
                {
                    // Setting a value that is not among the items throws; that exception is
                    // swallowed, leaving the drop-down on its current selection.
                    accessTypeDropDownList.SelectedValue = defaultValue;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets the real view ID.
        /// It searches the view by title.
        /// The reason is design mode and create new view condition.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="viewPermissionUnit">The view permission unit.</param>
        /// <returns></returns>
        private Guid GetRealViewID(SPList list, ViewPermissionSettingUnit viewPermissionUnit)
        {
            Guid viewGuid = Guid.Empty;

            SPView targetView = null;
            try
            {
              // Looks the view up by its saved name in the list's view collection; if the lookup
              // throws, targetView stays null.
              targetView = list.Views[viewPermissionUnit.ViewName];
            }
            catch (Exception)
            {
            }

            if (targetView != null)
            {
              viewGuid = targetView.ID;
            }

            // Returns Guid.Empty when no view has that title, which SetData's ContainsKey checks
            // then miss.
            return viewGuid;
        }

        /// <summary>
        /// Initializes the edit in data sheet view check box state.
        /// </summary>
        private void InitializeEditInDataSheetViewCheckBoxState()
        {
            // Builds one script string that holds one initializer call per row that has both a
            // drop-down and a checkbox.
            StringBuilder javascriptFunctionCallBuilder = new StringBuilder();
            foreach (Guid viewGuid in this.accessTypeDropDownDic.Keys)
            {
                DropDownList accessTypeDropDown = this.accessTypeDropDownDic[viewGuid];

                if (editInDataSheetViewCheckBoxDic.ContainsKey(viewGuid))
                {
                    CheckBox editDataSheetViewCheckBox = editInDataSheetViewCheckBoxDic[viewGuid];
                    javascriptFunctionCallBuilder.AppendFormat(
                        "ElriFen_PermissionBoost_InitializeEditInDataSheetViewCheckBoxState('{0}', '{1}');",
                        accessTypeDropDown.ClientID,
                        editDataSheetViewCheckBox.ClientID
                        );
                }

            }

            Type csType = this.GetType();
            string javascriptFunctionCall = javascriptFunctionCallBuilder.ToString();
            // The script text itself is the registration key, so an identical script is registered
            // only once per page; with no rows it is an empty string.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(csType, javascriptFunctionCall))
            {
                this.Page.ClientScript.RegisterStartupScript(
                    csType,
                    javascriptFunctionCall,
                    javascriptFunctionCall,
                    true);
            }

        }
        #endregion

    }
}
/**********************************ここまで変更禁止**********************************/
