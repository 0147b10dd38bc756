/*
 * Edits the permission grant units of a PermissionGrantSetting as a table of rows, or passes view
 * permissions to a nested ViewPermissionControl when permissionPartType is ViewPermission. Between
 * requests the working setting travels as XML in BasicDataField. OnPreRender serializes it, and on
 * a later postback OnLoad deserializes it and rebuilds one row per unit, each row holding a
 * dynamically loaded PermissionGrantUnitControl. Adding a unit goes through a client callback that
 * rebuilds the table and returns the new last row as JSON. Deleting is started by a client script
 * that receives the row's header, panel and hidden-flag field IDs. InitializeControl must run
 * before OnLoad, because building the rows reads the list, content type and association name it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using ElriFen.Util.Xml;
using ElriFen.Web;
using Microsoft.SharePoint;
using System.Reflection;
using ElriFen.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using System.Drawing;
using System.Web.UI.HtmlControls;

namespace ElriFen.PermissionBoost {
	public class PermissionGrantControl : System.Web.UI.UserControl, ICallbackEventHandler {
		protected Panel OtherPermissionPanel;
		protected Label PermissionTitleLabel;
		protected Table PermissionGrantsTable;
		protected HyperLink AddLink;
		protected CustomValidator PermissionGrantNumberValidator;
		protected Panel ViewPermissionPanel;
		protected Label ViewPermissionTitleLabel;
		protected ViewPermissionControl ViewPermissionControl;
		protected HiddenField BasicDataField;
		/// <summary>
		/// List and content type from InitializeControl; they are handed unchanged to every unit
		/// control the table creates.
		/// </summary>
		protected SPList currentList;
		protected SPContentType currentContentType;
		/// <summary>
		/// Working copy of the setting: the instance given to SetData on the first request, and on
		/// a control postback or callback a fresh object deserialized from BasicDataField.
		/// </summary>
		protected PermissionGrantSetting permissionGrantSetting;

		protected PermissionSettingType permissionPartType = PermissionSettingType.ItemPermission;
		private string workflowAssociationName = string.Empty;
		/// <summary>
		/// Client IDs of the delete anchors of visible rows only, refilled by every
		/// CreatePermissionGrantsTable; rendered as a script array at prerender, and its last entry
		/// is returned by the callback.
		/// </summary>
		private List<string> deleteAnchorClientIDs = new List<string>();

		/// <summary>
		/// ID prefixes followed by the row index, e.g. row 2 gets PermissionGrantUnit_2 and
		/// DeleteButton_2; DeleteButton_Click recovers the index by cutting off the prefix length.
		/// </summary>
		private static readonly string PermissionGrantUnitKey = "PermissionGrantUnit_";
		private static readonly string DeleteButtonKey = "DeleteButton_";
		/// <summary>
		/// ViewState key and value written at prerender; seeing it on a later request marks a
		/// postback of this control.
		/// </summary>
		private static readonly string PermissionGrantViewStateKey = "PermissionGrant";
		/// <summary>
		/// Appended to this control's ClientID to name the client-side array variable of delete
		/// anchor IDs.
		/// </summary>
		private static readonly string DeleteButtonClientIDArrarySuffix = "_DeleteButtonIDs";

		internal static readonly string PermissionGrantControlJS = "PermissionGrantControl.js";

		#region InitializeControl()
		/// <summary>
		/// Stores context for building rows and forwards the list to the view permission control;
		/// it has to run before OnLoad builds the table.
		/// </summary>
		public void InitializeControl(SPList list, SPContentType contentType, PermissionSettingType permissionPartType, string workflowAssociationName) {
			this.currentList = list;
			this.currentContentType = contentType;
			this.permissionPartType = permissionPartType;
			this.workflowAssociationName = workflowAssociationName;
			this.ViewPermissionControl.InitializeControl(list);
		}

		#endregion

		#region SetData(), CollectData()
		/// <summary>
		/// The setting is taken only on the first request; on postbacks the serialized copy in
		/// BasicDataField replaces it in OnLoad, so the user's pending edits win. The view
		/// permission control is given its part on every call.
		/// </summary>
		public void SetData(SPList list, PermissionGrantSetting permissionGrantSetting) {
			if (!this.Page.IsPostBack) {
				this.permissionGrantSetting = permissionGrantSetting;
			}
			if (this.permissionPartType == PermissionSettingType.ViewPermission) {
				this.ViewPermissionControl.SetData(list, permissionGrantSetting.ViewPermissionSetting);
			}
		}

		/// <summary>
		/// Fills the caller's object, not the working copy, and returns false if the view control
		/// or any unit control rejects its input. In table mode the caller's unit list is cleared
		/// before it is refilled.
		/// </summary>
		public bool CollectData(PermissionGrantSetting permissionGrantSetting) {
			bool valid = true;
			if (this.permissionPartType == PermissionSettingType.ViewPermission) {
				valid = this.ViewPermissionControl.CollectData(permissionGrantSetting.ViewPermissionSetting);
			} else {
				valid = this.CollectPermissionGrantsTableData(permissionGrantSetting.PermissionGrantUnits);
			}
			return valid;
		}
		#endregion

		#region IsControlPostBack
		/// <summary>
		/// True only when the page posts back and this control wrote its ViewState marker at an
		/// earlier prerender, so a postback on which this control was never rendered is not treated
		/// as one of its own.
		/// </summary>
		private bool IsControlPostBack {
			get {
				return this.Page.IsPostBack && this.ViewState[PermissionGrantControl.PermissionGrantViewStateKey] != null;
			}
		}
		#endregion

		#region OnLoad()
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Replaces whatever SetData stored with the state serialized at the previous render.
			if (this.IsControlPostBack) {
				this.permissionGrantSetting = XmlSerializerT<PermissionGrantSetting>.Deserialize(this.BasicDataField.Value);
			}

			// Null when this is the first request and SetData was never called; then no rows are
			// built.
			if (this.permissionGrantSetting != null) {
				this.SetPermissionGrantControlData(this.permissionGrantSetting);
			}
		}
		#endregion

		#region OnPreRender()
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			this.SetUIText();
			this.FilterControls();
			// These run after all event handlers, so the serialized state below already holds
			// units added or removed during this request.
			this.RegisterJavascript();
			// Basic Data
			this.BasicDataField.Value = XmlSerializerT<PermissionGrantSetting>.Serialize(this.permissionGrantSetting);

			// To Identify the Control PostBack
			this.ViewState[PermissionGrantControl.PermissionGrantViewStateKey] = PermissionGrantControl.PermissionGrantViewStateKey;
		}
		#endregion

		#region DeleteButton_Click()
		/// <summary>
		/// Current input is collected first so edits in the other rows survive the rebuild. The
		/// index comes from the sender's ID, e.g. "DeleteButton_3" gives 3 and removes the fourth
		/// unit; the table is then rebuilt and the remaining rows get new consecutive IDs.
		/// </summary>
		protected void DeleteButton_Click(object sender, ImageClickEventArgs e) {
			this.CollectPermissionGrantsTableData(this.permissionGrantSetting.PermissionGrantUnits);
			ImageButton deleteButton = sender as ImageButton;
			if (deleteButton != null) {
				int index = Convert.ToInt32(deleteButton.ID.Substring(PermissionGrantControl.DeleteButtonKey.Length));
				this.permissionGrantSetting.PermissionGrantUnits.RemoveAt(index);
				this.CreatePermissionGrantsTable(this.permissionGrantSetting.PermissionGrantUnits);
			}
		}
		#endregion

		#region SetUIText()
		private void SetUIText() {
			this.AddLink.Text = PermissionGrantControlRes.AddButton_Text;
			// The link does not navigate; its onclick handler is set in RegisterJavascript.
			this.AddLink.NavigateUrl = ProjectGlobal.VoidScript;

			switch (this.permissionPartType) {
				case PermissionSettingType.ItemPermission:
					this.PermissionTitleLabel.Text = PermissionGrantControlRes.PermissionTitleLabel_Text_ItemPermission;
					break;
				case PermissionSettingType.FormPermission:
					this.PermissionTitleLabel.Text = PermissionGrantControlRes.PermissionTitleLabel_Text_FormPermission;
					break;
				case PermissionSettingType.ViewPermission:
					break;
			}
			this.ViewPermissionTitleLabel.Text = PermissionGrantControlRes.ViewPermissionTitleLabel_Text;
		}
		#endregion

		#region CreatePermissionGrantsTable()
		/// <summary>
		/// Rebuilds the table from scratch, one row per unit in list order. Each row has a header
		/// table with a title and a delete anchor, plus a panel holding a unit control. IDs depend
		/// only on the index, so rebuilding the same list on a postback recreates the same control
		/// IDs and posted values map back to the same rows. An empty list first receives one blank
		/// unit, which changes the caller's list.
		/// </summary>
		private void CreatePermissionGrantsTable(List<PermissionGrantUnit> permissionGrants) {
			this.PermissionGrantsTable.Rows.Clear();
			this.CheckPermissionGrantsNumber(permissionGrants);
			this.deleteAnchorClientIDs.Clear();
			for (int index = 0; index < permissionGrants.Count; index++) {
				PermissionGrantUnit permissionGrant = permissionGrants[index];
				TableRow row = new TableRow();
				// Each control is added to its parent before it is configured, so the ClientIDs
				// read into the onclick string include this control's naming container path.
				this.PermissionGrantsTable.Rows.Add(row);

				TableCell container = new TableCell();
				row.Cells.Add(container);
				container.Width = Unit.Percentage(100);
				container.CssClass = "controlcell";

				Table controlHeader = new Table();
				container.Controls.Add(controlHeader);
				controlHeader.CellPadding = 0;
				controlHeader.CellSpacing = 0;
				controlHeader.Width = Unit.Percentage(100);
				controlHeader.CssClass = "ms-actionbar";
				controlHeader.BackColor = Color.Transparent;

				TableRow titleRow = new TableRow();
				controlHeader.Rows.Add(titleRow);

				TableCell titleCell = new TableCell();
				titleRow.Cells.Add(titleCell);
				titleCell.CssClass = "ms-standardheader ms-topnavselected";
				titleCell.Font.Size = FontUnit.Parse("0.8em");
				titleCell.Style[HtmlTextWriterStyle.Height] = "auto";
				titleCell.Style["border-right-width"] = "0";

				Label titleLabel = new Label();
				titleCell.Controls.Add(titleLabel);
				titleLabel.Text = PermissionGrantControlRes.TitleLabel_Text;

				TableCell deleteButtonCell = new TableCell();
				titleRow.Cells.Add(deleteButtonCell);
				deleteButtonCell.Width = Unit.Pixel(18);

                HtmlAnchor deleteButton = new HtmlAnchor();
				deleteButtonCell.CssClass = "ms-topnavselected";
				deleteButtonCell.Style[HtmlTextWriterStyle.Height] = "auto";
				deleteButtonCell.Style["border-left-width"] = "0";

				// e.g. DeleteButton_0 for the first row.
				deleteButton.ID = string.Format("{0}{1}", PermissionGrantControl.DeleteButtonKey, index.ToString());
				deleteButtonCell.Controls.Add(deleteButton);
                deleteButton.HRef = ProjectGlobal.VoidScript;

                HtmlImage deleteButtonImage = new HtmlImage();
				deleteButton.Controls.Add(deleteButtonImage);
				deleteButtonImage.Src = string.Format("/_layouts/images/{0}/close.gif", ProjectGlobal.ProjectName);
				deleteButtonImage.Alt = PermissionGrantControlRes.DeleteButton_Tooltip;
				deleteButtonImage.Style[HtmlTextWriterStyle.BorderWidth] = "0";

				Panel controlPanel = new Panel();
				container.Controls.Add(controlPanel);
				controlPanel.CssClass = "ms-actionbar controlpanel";
				controlPanel.BackColor = Color.Transparent;

				// The unit control gets its index-based ID before it joins the tree. It is
				// initialized before SetData, the same order this control requires of its own
				// caller.
				PermissionGrantUnitControl unitControl = this.Page.LoadControl("PermissionGrantUnitControl.ascx") as PermissionGrantUnitControl;
				unitControl.ID = string.Format("{0}{1}", PermissionGrantControl.PermissionGrantUnitKey, index.ToString());
				controlPanel.Controls.Add(unitControl);
				unitControl.InitializeControl(this.currentList, this.currentContentType, this.permissionPartType, this.workflowAssociationName);
				unitControl.SetData(this.currentList, permissionGrant);

                // Arguments: header table, panel and hidden-flag field IDs, then the array
                // variable name left unquoted so the script receives the array itself, the
                // anchor's own ID and the confirmation text inside single quotes.
                deleteButton.Attributes["onclick"] = string.Format(
					"ElriFen_PG_DeletePermissionGrantUnit('{0}', '{1}', '{2}', {3}{4}, '{5}', '{6}');"
					, controlHeader.ClientID
					, controlPanel.ClientID
					, unitControl.HideThisField.ClientID
					, this.ClientID
					, PermissionGrantControl.DeleteButtonClientIDArrarySuffix
					, deleteButton.ClientID
					, PermissionGrantControlRes.DeletionConfirm
					);

				// A unit already marked hidden keeps its row so the control tree stays aligned,
				// but nothing of it is displayed. Its flag is written back as "1" so it stays
				// hidden, and its anchor is left out of the delete-button array.
				if (unitControl.IsHidden) {
					controlHeader.Style[HtmlTextWriterStyle.Display] = "none";
					controlPanel.Style[HtmlTextWriterStyle.Display] = "none";
					unitControl.HideThisField.Value = "1";
				} else {
					this.deleteAnchorClientIDs.Add(deleteButton.ClientID);
				}
			}
		}

		/// <summary>
		/// Guarantees at least one row: a list with 0 units gets one default PermissionGrantUnit;
		/// longer lists are untouched.
		/// </summary>
		private void CheckPermissionGrantsNumber(List<PermissionGrantUnit> permissionGrants) {
			if (permissionGrants.Count == 0) {
				PermissionGrantUnit permissionGrant = new PermissionGrantUnit();
				permissionGrants.Add(permissionGrant);
			}
		}
		#endregion

		#region FilterControls()
		/// <summary>
		/// Only one of the two panels renders: the view panel in view permission mode, the grants
		/// panel otherwise.
		/// </summary>
		private void FilterControls() {
			if (this.permissionPartType == PermissionSettingType.ViewPermission) {
				this.OtherPermissionPanel.Visible = false;
			} else {
				this.ViewPermissionPanel.Visible = false;
			}
		}
		#endregion

		#region SetPermissionGrantControlData()
		/// <summary>
		/// View permission mode has no grant table; its data lives in ViewPermissionControl.
		/// </summary>
		private void SetPermissionGrantControlData(PermissionGrantSetting permissionGrantSetting) {
			if (this.permissionPartType != PermissionSettingType.ViewPermission) {
				this.CreatePermissionGrantsTable(permissionGrantSetting.PermissionGrantUnits);
			}
		}
		#endregion

		#region CollectPermissionGrantsTableData()
		/// <summary>
		/// Clears the target list and refills it from the table rows in row order, skipping header
		/// rows. Every unit is asked to collect even after one fails, so each can flag its own
		/// input; the result is false if any failed.
		/// </summary>
		private bool CollectPermissionGrantsTableData(List<PermissionGrantUnit> permissionGrantUnits) {
			bool valid = true;

			permissionGrantUnits.Clear();
			foreach (TableRow row in this.PermissionGrantsTable.Rows) {
				if (row is TableHeaderRow) {
					continue;
				}

				TableCell container = row.Cells[0];
				PermissionGrantUnitControl unitControl = ControlFinderT<PermissionGrantUnitControl>.FindChildControl(container);

				// On an ordinary postback of this control, units the user deleted are dropped.
				// During a callback, or on a request that is not a control postback, they are kept
				// and are later re-rendered hidden.
				if (this.IsControlPostBack && !this.Page.IsCallback && unitControl.IsHidden) {
					continue;
				}

				if (unitControl != null) {
					PermissionGrantUnit permissionGrant = new PermissionGrantUnit();
					if (!unitControl.CollectData(permissionGrant)) {
						valid = false;
					}
					permissionGrantUnits.Add(permissionGrant);
				}
			}
			return valid;
		}
		#endregion

		#region AddNewPermissionGrantUnit()
		/// <summary>
		/// Collects current input, appends a blank unit and rebuilds, so the new unit's row is the
		/// last table row, which GetCallbackResult depends on.
		/// </summary>
		private void AddNewPermissionGrantUnit() {
			this.CollectPermissionGrantsTableData(this.permissionGrantSetting.PermissionGrantUnits);
			PermissionGrantUnit permissionGrant = new PermissionGrantUnit();
			this.permissionGrantSetting.PermissionGrantUnits.Add(permissionGrant);
			this.CreatePermissionGrantsTable(this.permissionGrantSetting.PermissionGrantUnits);
		}
		#endregion

		#region RegisterJavascript()
		private void RegisterJavascript() {
			Type type = this.GetType();

			// Client-Script File
			string clientScriptUrl = PermissionGrantControl.PermissionGrantControlJS;
			// The script include is registered once per control type, however many instances are
			// on the page.
			if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(type, clientScriptUrl)) {
				string actualJavascriptUrl = UrlUtility.MakeSuffixedJavascriptUrl(clientScriptUrl, Assembly.GetExecutingAssembly());
				this.Page.ClientScript.RegisterClientScriptInclude(type, clientScriptUrl, actualJavascriptUrl);
			}

			//Startup Script
			string script = this.GetDeleteButtonIDsScript();
			if (!this.Page.ClientScript.IsStartupScriptRegistered(type, script)) {
				this.Page.ClientScript.RegisterStartupScript(type, script, script, true);
			}

			// Add Link and Ajax
			string ajaxFunctionName = "ElriFen_PG_AddPermissionGrantUnit";
			// The client function named by ajaxFunctionName receives the callback result, and the
			// request runs asynchronously with no context argument.
			string callbackEventReference = this.Page.ClientScript.GetCallbackEventReference(this, null, ajaxFunctionName, null, false);
			this.AddLink.Attributes["onclick"] = string.Format("{0}{1}", ProjectGlobal.InitCallBack, callbackEventReference);
		}
		#endregion

		#region GetDeleteButtonIDsScript()
		/// <summary>
		/// Builds the array declaration and a call that checks display state. Example: ClientID
		/// "pg" with visible anchors a and b gives "var pg_DeleteButtonIDs = ['a',
		/// 'b'];ElriFen_PG_CheckDeleteButtonsDispalyState(pg_DeleteButtonIDs);"; with no visible
		/// rows the array is "[]".
		/// </summary>
		private string GetDeleteButtonIDsScript(){
			StringBuilder retStr = new StringBuilder();
			retStr.AppendFormat("var {0}{1} = [", this.ClientID, PermissionGrantControl.DeleteButtonClientIDArrarySuffix);
			for (int index = 0, count = this.deleteAnchorClientIDs.Count; index < count; index++) {
				if (index == count - 1) {
					retStr.AppendFormat("'{0}'", this.deleteAnchorClientIDs[index]);
				} else {
					retStr.AppendFormat("'{0}', ", this.deleteAnchorClientIDs[index]);
				}
			}
			retStr.Append("];");
			retStr.AppendFormat("ElriFen_PG_CheckDeleteButtonsDispalyState({0}{1});", this.ClientID, PermissionGrantControl.DeleteButtonClientIDArrarySuffix);
			return retStr.ToString();
		}
		#endregion

		#region GetCallbackResult(), RaiseCallbackEvent()
		/// <summary>
		/// Runs after RaiseCallbackEvent has rebuilt the table. It returns the HTML of the last
		/// row's cell, the updated serialized setting with the field to store it in, startup
		/// scripts of that cell's controls, the array variable name and the ID of the last anchor
		/// listed in deleteAnchorClientIDs.
		/// </summary>
		public string GetCallbackResult() {
			BasicCallBackData basicData = new BasicCallBackData();
			TableRow row = this.PermissionGrantsTable.Rows[this.PermissionGrantsTable.Rows.Count - 1];	// The newly created supposedly the last table row
			TableCell container = row.Cells[0];

			basicData.PermissionGrantsTableID = this.PermissionGrantsTable.ClientID;
			basicData.NewTableRowValue = ProjectGlobal.GetChildControlsCallbackHtml(container);
			basicData.BasicDataFieldID = this.BasicDataField.ClientID;
			basicData.BasicDataFieldValue = XmlSerializerT<PermissionGrantSetting>.Serialize(this.permissionGrantSetting);
			basicData.ChildrenStartUpScripts = ProjectGlobal.GetAllControlStartUpScripts(container).ToArray();
			basicData.DeleteButtonIDsArray = string.Format("{0}{1}", this.ClientID, PermissionGrantControl.DeleteButtonClientIDArrarySuffix);
			basicData.NewDeleteButtonID = this.deleteAnchorClientIDs[this.deleteAnchorClientIDs.Count - 1];

			return JsonConverter.ToJSON(basicData);
		}

		/// <summary>
		/// BasicDataField holds the posted serialized state; it is read again here and then the new
		/// unit is appended on top of the rows OnLoad already rebuilt.
		/// </summary>
		public void RaiseCallbackEvent(string eventArgument) {
			this.permissionGrantSetting = XmlSerializerT<PermissionGrantSetting>.Deserialize(this.BasicDataField.Value);
			this.AddNewPermissionGrantUnit();
		}

        /// <summary>
        /// Callback payload that GetCallbackResult converts to JSON for the client function; all
        /// strings default to empty and ChildrenStartUpScripts to null.
        /// </summary>
        [Serializable]
		public class BasicCallBackData {
			private string permissionGrantsTableID = string.Empty;
			public string PermissionGrantsTableID {
				get { return this.permissionGrantsTableID; }
				set { this.permissionGrantsTableID = value; }
			}

			private string newTableRowValue = string.Empty;
			public string NewTableRowValue {
				get { return this.newTableRowValue; }
				set { this.newTableRowValue = value; }
			}

			private string basicDataFieldID = string.Empty;
			public string BasicDataFieldID {
				get { return this.basicDataFieldID; }
				set { this.basicDataFieldID = value; }
			}

			private string basicDataFieldValue = string.Empty;
			public string BasicDataFieldValue {
				get { return this.basicDataFieldValue; }
				set { this.basicDataFieldValue = value; }
			}

			private string[] childrenStartUpScripts;
			public string[] ChildrenStartUpScripts {
				get { return this.childrenStartUpScripts; }
				set { this.childrenStartUpScripts = value; }
			}

			private string deleteButtonIDsArray = string.Empty;
			public string DeleteButtonIDsArray {
				get { return this.deleteButtonIDsArray; }
				set { this.deleteButtonIDsArray = value; }
			}

			private string newDeleteButtonID = string.Empty;
			public string NewDeleteButtonID {
				get { return this.newDeleteButtonID; }
				set { this.newDeleteButtonID = value; }
			}
		}
		#endregion
	}
}
