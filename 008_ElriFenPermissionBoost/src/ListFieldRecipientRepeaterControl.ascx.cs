/*
 * Edits a variable-length list of ListFieldsUnit entries, one ListFieldRecipientControl per table
 * row, and carries the list between requests as XML in the BasicDataField hidden field. A host
 * calls InitializeControl and then SetData before OnLoad. OnLoad rebuilds the rows, CollectData
 * reads each child back, and OnPreRender writes the list into the hidden field for the next
 * request. Adding a unit runs either as a postback or as a client callback that returns the new
 * row as JSON. A client-side delete only hides a row and marks its child, and hidden rows are
 * dropped by the next full postback's CollectData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using ElriFen.Common;
using ElriFen.Web;
using System.Reflection;
using ElriFen.Util.Xml;
using System.Drawing;
using System.Resources;


namespace ElriFen.PermissionBoost
{
    public partial class ListFieldRecipientRepeaterControl : UserControl, ICallbackEventHandler
    {
        /// <summary>
        /// Prefix of each child ListFieldRecipientControl ID, followed by its row index, e.g.
        /// "listFieldsUnit_0". The IDs must come out the same on every request so posted values
        /// reach the matching child.
        /// </summary>
        private static readonly string ListFieldsUnitKey = "listFieldsUnit_";
        /// <summary>
        /// Prefix of each delete anchor ID. DeleteButton_Click parses the row index back from the
        /// text after this prefix.
        /// </summary>
        private static readonly string DeleteButtonKey = "deleteButton_";
        /// <summary>
        /// ViewState key. OnPreRender stores this same string as the value under it.
        /// </summary>
        private static readonly string listFieldsUnitsViewStateKey = "listFieldsUnits";
        /// <summary>
        /// Script file name, used both as the include registration key and to build its URL in
        /// RegisterJavascript.
        /// </summary>
        internal static readonly string ListFieldRecipientRepeaterControlJS = "ListFieldRecipientRepeaterControl.js";

        /// <summary>
        /// Payload that GetCallbackResult serializes to JSON for the client function
        /// ElriFen_PG_AddListFieldsUnit. It carries the table to append to, the new row's HTML, the
        /// hidden field to update along with its new value, and the startup scripts of the new
        /// row's child controls.
        /// </summary>
        [Serializable()]
        public class BasicCallBackData
        {
            private string listFieldRecipientTableID = string.Empty;
            public string ListFieldRecipientTableID
            {
                get { return listFieldRecipientTableID; }
                set { listFieldRecipientTableID = value; }
            }

            private string newTableRowValue = string.Empty;
            public string NewTableRowValue
            {
                get { return newTableRowValue; }
                set { newTableRowValue = value; }
            }

            private string basicDataFieldID = string.Empty;
            public string BasicDataFieldID
            {
                get { return basicDataFieldID; }
                set { basicDataFieldID = value; }
            }

            private string basicDataFieldValue = string.Empty;
            public string BasicDataFieldValue
            {
                get { return basicDataFieldValue; }
                set { basicDataFieldValue = value; }
            }

            /// <summary>
            /// Stays null until GetCallbackResult fills it.
            /// </summary>
            private string[] childrenStartUpScripts;
            public string[] ChildrenStartUpScripts
            {
                get { return childrenStartUpScripts; }
                set { childrenStartUpScripts = value; }
            }
        }
        /// <summary>
        /// Parses DisplayField as an integer and treats any nonzero value as true, e.g. "1" gives
        /// true and "0" gives false. A non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        public bool IsDisplay
        {
            get { return Convert.ToBoolean(Convert.ToInt32(DisplayField.Value)); }
        }

        /// <summary>
        /// Context set by InitializeControl and handed unchanged to every child control built in
        /// CreateListFieldsUnitsTable.
        /// </summary>
        protected SPSite currentSite;
        protected SPList currentList;
        protected SPContentType currentContentType;
        /// <summary>
        /// The working list. OnLoad builds rows from it, CollectData refills it, Add and Delete
        /// change it, and OnPreRender serializes it. If SetData is never called it stays null, and
        /// OnLoad then builds no rows.
        /// </summary>
        protected List<ListFieldsUnit> listFieldsUnits;
        private PermissionSettingType partType;

        string workflowAssociationName = string.Empty;
        /// <summary>
        /// Only stores the context. It must run before OnLoad, because the children created there
        /// receive these values.
        /// </summary>
        public void InitializeControl(SPSite site, SPList list, SPContentType contentType, PermissionSettingType partType, string workflowAssociationName)
        {
            currentSite = site;
            currentList = list;
            currentContentType = contentType;
            this.partType = partType;
            this.workflowAssociationName = workflowAssociationName;
        }

        /// <summary>
        /// On a postback that carried this control's hidden field, the argument is ignored and the
        /// list is rebuilt from the XML written at the last OnPreRender, so the rows from the
        /// previous response come back. Otherwise the given list object itself is kept, and later
        /// CollectData calls clear and refill that same list.
        /// </summary>
        public void SetData(List<ListFieldsUnit> listFieldsUnits)
        {
            if (IsControlPostBack)
            {
                string basicDataValue = Request.Form[BasicDataField.UniqueID];
                this.listFieldsUnits = XmlSerializerT<List<ListFieldsUnit>>.Deserialize(basicDataValue);
            }
            else
            {
                this.listFieldsUnits = listFieldsUnits;
            }
        }

        /// <summary>
        /// True only on a postback whose form contains BasicDataField. A first request, or a
        /// postback without that field, gives false.
        /// </summary>
        private bool IsControlPostBack
        {
            get
            {
                if (this.Page.IsPostBack)
                {
                    string basicDataValue = Request.Form[BasicDataField.UniqueID];
                    return basicDataValue != null;
                }
                else
                {
                    return false;
                }
            }
        }

        private void SetListFieldUnitsControl(List<ListFieldsUnit> listFieldsUnits)
        {
            CreateListFieldsUnitsTable(listFieldsUnits);
        }

        /// <summary>
        /// Clears the target and refills it from the child controls row by row. A row is skipped
        /// only on a full postback of this control where its child reports hidden; in callbacks and
        /// first requests every row counts. The loop stops at the first child whose CollectData
        /// fails and returns false, leaving only the units before it. With three rows and a failure
        /// at the second, the list ends with one unit.
        /// </summary>
        public bool CollectData(List<ListFieldsUnit> listFieldsUnits)
        {
            listFieldsUnits.Clear();
            bool result = true;

            for (int i = 0; i < this.ListFieldRecipientTable.Rows.Count; i++)
            {
                TableRow row = this.ListFieldRecipientTable.Rows[i];
                TableCell cell = row.Cells[0];
                // Each row's first cell holds a ListFieldRecipientControl, as
                // CreateListFieldsUnitsTable builds it.
                ListFieldRecipientControl control = ControlFinderT<ListFieldRecipientControl>.FindChildControl(cell);
                if (!IsControlPostBack || this.Page.IsCallback || !control.IsHidden)
                {
                    ListFieldsUnit field = new ListFieldsUnit();
                    if (!control.CollectData(field))
                    {
                        result = false;
                        break;
                    }
                    listFieldsUnits.Add(field);
                }
            }
            return result;
        }

        /// <summary>
        /// Rows are recreated on every request here, so the dynamically loaded children are back in
        /// the control tree under the same IDs before event handlers and CollectData use them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (listFieldsUnits != null)
            {
                SetListFieldUnitsControl(listFieldsUnits);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetUIText();
            // Written after all event handlers have changed the list, so the next postback's
            // SetData restores the current rows, including ones added or deleted in this request.
            BasicDataField.Value = XmlSerializerT<List<ListFieldsUnit>>.Serialize(listFieldsUnits);
            this.ViewState[listFieldsUnitsViewStateKey] = listFieldsUnitsViewStateKey;

            RegisterJavascript();
        }

        protected void AddButton_Click(object sender, EventArgs e)
        {
            AddNewListFieldUnit();
        }

        /// <summary>
        /// Collects first so edits in the other rows are kept. It then removes the unit whose index
        /// follows DeleteButtonKey in the sender's ID, e.g. "deleteButton_2" removes index 2, and
        /// rebuilds so the remaining rows' indices and IDs close up.
        /// </summary>
        protected void DeleteButton_Click(object sender, ImageClickEventArgs e)
        {
            this.CollectData(this.listFieldsUnits);
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                int index = Convert.ToInt32(button.ID.Substring(DeleteButtonKey.Length));
                this.listFieldsUnits.RemoveAt(index);
                CreateListFieldsUnitsTable(this.listFieldsUnits);
            }
        }

        private void SetUIText()
        {
            AddLink.Text = ListFieldRecipientRepeaterControlRes.AddButton_Text;
            // The address is ProjectGlobal.VoidScript, so a click does not navigate; the onclick
            // set in RegisterJavascript does the work.
            this.AddLink.NavigateUrl = ProjectGlobal.VoidScript;
        }

        /// <summary>
        /// Replaces all rows with one row per unit, in list order. Each row's cell holds a header
        /// table with a title and a delete anchor, plus a panel hosting a freshly loaded
        /// ListFieldRecipientControl that receives the stored context and its unit.
        /// </summary>
        private void CreateListFieldsUnitsTable(List<ListFieldsUnit> listFieldsUnits)
        {
            this.ListFieldRecipientTable.Rows.Clear();
            for (int i = 0; i < listFieldsUnits.Count; i++)
            {
                #region Render row
                ListFieldsUnit field = listFieldsUnits[i];

                TableRow row = new TableRow();

                // The row joins the table before its children are built, so ClientIDs read later
                // in this loop resolve inside this control's naming container.
                this.ListFieldRecipientTable.Rows.Add(row);
                //Render cell
                TableCell cell = new TableCell();
                row.Cells.Add(cell);
                cell.Width = Unit.Percentage(100);
                cell.CssClass = "controlcell";

                //Render title and delete button
                Table table = new Table();
                cell.Controls.Add(table);
                table.CellPadding = 0;
                table.CellSpacing = 0;
                table.Width = Unit.Percentage(100);
                table.CssClass = "ms-actionbar";
                table.BackColor = Color.Transparent;

                TableRow titleRow = new TableRow();
                table.Rows.Add(titleRow);

                TableCell titleCell = new TableCell();
                titleRow.Cells.Add(titleCell);
                titleCell.CssClass = "ms-standardheader ms-topnavselected";
                titleCell.Style[HtmlTextWriterStyle.FontSize] = "0.8em";
                titleCell.Style[HtmlTextWriterStyle.Height] = "auto";
                titleCell.Style["border-right-width"] = "0";
                Label label = new Label();
                titleCell.Controls.Add(label);
                label.Text = ListFieldRecipientRepeaterControlRes.TitleLabel_Text;

                TableCell deleteButtonCell = new TableCell();
                titleRow.Cells.Add(deleteButtonCell);
                deleteButtonCell.Width = Unit.Pixel(18);
                //Add delte button
                HtmlAnchor deleteButton = new HtmlAnchor();
                deleteButtonCell.Controls.Add(deleteButton);
                deleteButtonCell.CssClass = "ms-topnavselected";
                deleteButtonCell.Style[HtmlTextWriterStyle.Height] = "auto";
                deleteButtonCell.Style["border-left-width"] = "0";
                // Index-based ID, e.g. "deleteButton_1" for the second unit.
                deleteButton.ID = string.Format("{0}{1}", DeleteButtonKey, i.ToString());
                deleteButton.HRef = ProjectGlobal.VoidScript;
                HtmlImage img = new HtmlImage();
                deleteButton.Controls.Add(img);
                img.Src = string.Format("/_layouts/images/{0}/close.gif", ProjectGlobal.ProjectName);
                img.Alt = ListFieldRecipientRepeaterControlRes.DeleteButton_Tooltip;
                img.Style[HtmlTextWriterStyle.BorderWidth] = "0";

                Panel panel = new Panel();
                cell.Controls.Add(panel);
                panel.CssClass = "ms-actionbar controlpanel";
                panel.BackColor = Color.Transparent;

                // The ID is set before the child joins the panel, and it joins before
                // InitializeControl and SetData, so it is already in the tree when it gets its
                // data.
                ListFieldRecipientControl listFieldControl = this.Page.LoadControl("ListFieldRecipientControl.ascx") as ListFieldRecipientControl;

                listFieldControl.ID = string.Format("{0}{1}", ListFieldsUnitKey, i.ToString());

                panel.Controls.Add(listFieldControl);

                listFieldControl.InitializeControl(this.currentSite, this.currentList, this.currentContentType, this.partType, this.workflowAssociationName);
                listFieldControl.SetData(field);

                // The client delete receives the header table, the panel and the child's
                // HideThisField, which are the same three parts the block below hides and marks
                // for a unit already deleted.
                deleteButton.Attributes["onclick"] = string.Format("javascript:ElriFen_PG_DeleteListFieldsUnit('{0}', '{1}', '{2}', '{3}');", table.ClientID, panel.ClientID, listFieldControl.HideThisField.ClientID, ListFieldRecipientRepeaterControlRes.DeletionConfirm);
                // A unit deleted on the client stays deleted across callback rebuilds, because it
                // is rendered hidden again and its marker is set back to "1".
                if (listFieldControl.IsHidden)
                {
                    table.Style[HtmlTextWriterStyle.Display] = "none";
                    panel.Style[HtmlTextWriterStyle.Display] = "none";
                    listFieldControl.HideThisField.Value = "1";
                }
                #endregion
            }
        }

        /// <summary>
        /// The script include is registered once per page for this type and key.
        /// </summary>
        private void RegisterJavascript()
        {
            Type tempType = this.GetType();

            string key = ListFieldRecipientRepeaterControlJS;
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(tempType, key))
            {
                string url = UrlUtility.MakeSuffixedJavascriptUrl(key, Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(tempType, key, url);
            }

            string callbackFunctionName = "ElriFen_PG_AddListFieldsUnit";
            // The Add link starts a client callback; RaiseCallbackEvent runs first, then
            // GetCallbackResult, and its output goes to ElriFen_PG_AddListFieldsUnit.
            string reference = this.Page.ClientScript.GetCallbackEventReference(this, null, callbackFunctionName, null, false);
            // ProjectGlobal.InitCallBack is placed in front of the generated callback call in the
            // link's onclick.
            this.AddLink.Attributes["onclick"] = string.Format("{0}{1}", ProjectGlobal.InitCallBack, reference);
        }

        /// <summary>
        /// Shared by the Add postback handler and the callback. It collects current values so edits
        /// are kept, appends an empty unit and rebuilds, so the new unit is always the last row.
        /// </summary>
        private void AddNewListFieldUnit()
        {
            this.CollectData(this.listFieldsUnits);
            ListFieldsUnit newField = new ListFieldsUnit();
            this.listFieldsUnits.Add(newField);
            this.CreateListFieldsUnitsTable(this.listFieldsUnits);
        }

        #region ICallbackEventHandler Members

        /// <summary>
        /// Runs after RaiseCallbackEvent added a unit, so the table is never empty here and its
        /// last row is the new one. Returns that cell's HTML, the re-serialized list and the cell's
        /// startup scripts, so the client can append the row and keep BasicDataField matching the
        /// server's list.
        /// </summary>
        public string GetCallbackResult()
        {
            BasicCallBackData clientResult = new BasicCallBackData();

            TableRow row = this.ListFieldRecipientTable.Rows[this.ListFieldRecipientTable.Rows.Count - 1];
            TableCell cell = row.Cells[0];

            clientResult.ListFieldRecipientTableID = this.ListFieldRecipientTable.ClientID;
            clientResult.NewTableRowValue = ProjectGlobal.GetChildControlsCallbackHtml(cell);

            clientResult.BasicDataFieldID = this.BasicDataField.ClientID;
            clientResult.BasicDataFieldValue = XmlSerializerT<List<ListFieldsUnit>>.Serialize(this.listFieldsUnits);

            clientResult.ChildrenStartUpScripts = ProjectGlobal.GetAllControlStartUpScripts(cell).ToArray();

            return JsonConverter.ToJSON(clientResult);
        }

        /// <summary>
        /// The argument is ignored; each callback adds exactly one empty unit.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            this.AddNewListFieldUnit();
        }
        #endregion
    }

}
