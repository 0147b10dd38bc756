/*
 * A drop-down of columns that inserts the chosen value into a target text editor through client
 * script when the selection changes. Its items are rebuilt on every data binding: a prompt item
 * with an empty value comes first, then either the DataSource groups, each under a disabled
 * header, when EnableGroup is set, or SpecialColumns followed by Columns. The target text box is
 * found by ID by searching outward through the parent naming containers, and TargetControlType
 * decides which client insertion call is wired to onchange.
 */
namespace ElriFen.SharePoint.WebControls
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Microsoft.SharePoint;

    /// <summary>
    /// ColumnPicker 
    /// </summary>
    public class ColumnPicker : DropDownList
    {
        #region members for class ColumnPicker

        private static readonly string InsertTextJs =
            "ElriFen.SharePoint.WebControls.Resources.InsertText.js";

        private string targetControlId;
        private string targetControlType;
        private List<PickerItem> columns;
        private List<PickerItem> specialColumns;
        private TextBox targetControl;
        /// <summary>
        /// Created on first read of DataSource; stays null until then.
        /// </summary>
        private PickerItemGroupCollection groups;

        #endregion

        #region public properties

        /// <summary>
        /// The ID of target text box control.
        /// </summary>
        public string TargetControlID
        {
            get { return targetControlId; }
            set { targetControlId = value; }
        }

        /// <summary>
        /// The control must with a targetControl
        /// </summary>
        private TextBox TargetControl
        {
            get
            {
                EnsureChildControls();
                // The search starts at the immediate parent and climbs to the root, calling
                // FindControl at each level, so an ID inside an ancestor's naming container can be
                // matched. A match that is not a TextBox counts as not found. A found target is
                // cached; when none is found the search repeats on every read, and any exception
                // leaves the result null.
                if (targetControl == null)
                {
                    try
                    {
                        // find controlID recursively in the parent control id namespace
                        Control parent = Parent;
                        for (; (parent != null) && (targetControl == null);
                            parent = parent.Parent)
                        {
                            targetControl 
                                = parent.FindControl(TargetControlID) as TextBox;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return targetControl;
            }
        }

        /// <summary>
        /// The type of target text box control.
        /// 
        /// 1. RichText  insert field string by invoking JS InsertFieldTextToRichTextBos
        /// 2. TinyMce  insert field string by invoking JS tinymce.activeEditor.execCommand(...) 
        /// 3. Otherwise (PlainText)  insert field string by invoking JS InsertFieldText
        /// </summary>
        public string TargetControlType
        {
            get { return targetControlType; }
            set { targetControlType = value; }
        }

        /// <summary>
        /// Columns
        /// </summary>
        public List<PickerItem> Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        /// <summary>
        /// SpecialColumns
        /// </summary>
        public List<PickerItem> SpecialColumns
        {
            get { return specialColumns; }
            set { specialColumns = value; }
        }

        /// <summary>The picker's items in named groups; used instead of Columns when EnableGroup is set.</summary>
        public new PickerItemGroupCollection DataSource
        {
            // Created on first read, so this getter never returns null. The new modifier hides the
            // base DataSource, so the base class's own data binding never sees this collection.
            get { return groups ?? (groups = new PickerItemGroupCollection()); }
            set { groups = value; }
        }

        /// <summary>Offer the items of DataSource, each group under a header item that cannot be chosen.</summary>
        public bool EnableGroup { get; set; }

        #endregion

        #region public functions

        /// <summary>
        /// OnDataBinding
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            InternalOnDataBinding(e);
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            InternalOnPreRender(e);
        }

        #endregion

        #region private functions

        /// <summary>
        /// OnDataBinding
        /// </summary>
        /// <param name="e"></param>
        private void InternalOnDataBinding(EventArgs e)
        {
            // Both branches bind the items. During a callback, scripts are also registered here,
            // because a callback request ends before PreRender.
            if (!Page.IsCallback)
            {
                BindFieldDropDownList();
            }
            else
            {
                BindFieldDropDownList();
                RegisterJavaScript();
            }
        }

        /// <summary>
        /// OnPreRender
        /// </summary>
        /// <param name="e"></param>
        private void InternalOnPreRender(EventArgs e)
        {
            RegisterJavaScript();
        }

        private void RegisterJavaScript()
        {
            // When no target can be found, no handlers are wired and choosing an item does nothing
            // in the browser.
            if (TargetControl != null)
            {
                Type type = GetType();
                Page.ClientScript.RegisterClientScriptResource(type, InsertTextJs);
                string jsFragment = string.Empty;
                switch (TargetControlType)
                {
                    case "RichText":
                        {
                            jsFragment = string.Format("javascript:InsertFieldTextToRichTextBos('{0}', '{1}');",
                                this.ClientID, TargetControl.ClientID);
                            break;
                        }
                    case "TinyMce":
                        {
                            // This handler ignores the target control and inserts the chosen value
                            // into whichever TinyMCE editor is active. It then resets the
                            // selection to the prompt item, so the same column can be chosen
                            // again.
                            jsFragment = "javascript:tinymce.activeEditor.execCommand('mceInsertContent', false, '' + this.options[this.selectedIndex].value + '', { skip_undo: 1 }); this.selectedIndex=0;";
                            break;
                        }
                    // Any other value, including null, falls through to the plain-text insertion.
                    case "PlainText":
                    default:
                        {
                            jsFragment = string.Format("javascript:InsertFieldText('{0}', '{1}');",
                                this.ClientID, TargetControl.ClientID);
                            break;
                        }
                }
                Attributes.Add("onchange", jsFragment);

                // The target text box gets the same position-saving handler on both mouse-up and
                // key-up.
                jsFragment = string.Format("javascript:SaveTextBoxPos('{0}');", TargetControl.ClientID);
                TargetControl.Attributes.Add("onmouseup", jsFragment);
                TargetControl.Attributes.Add("onkeyup", jsFragment);
            }
        }

        /// <summary>
        /// BindFieldDropDownList
        /// </summary>
        private void BindFieldDropDownList()
        {
            // Clearing first keeps repeated binding within a request from duplicating items.
            this.Items.Clear(); // Cause WSS has bug when binding dropdownlist

            // Add the default column option.
            ListItem defaultItem = new ListItem();
            defaultItem.Text = ColumnPickerRes.InsertColumnSelectionText;
            // The empty value marks the prompt as "no selection"; group headers use an empty value
            // too.
            defaultItem.Value = string.Empty;
            Items.Add(defaultItem);

            if (EnableGroup)
            {
                foreach (PickerItemGroup group in DataSource)
                {
                    ListItem header = new ListItem(group.GroupName, string.Empty);
                    // Headers are disabled so they cannot be chosen. Each option's title repeats
                    // its text, so names cut off by the fixed width show in a tooltip.
                    header.Attributes.Add("disabled", "disabled");
                    Items.Add(header);
                    foreach (PickerItem item in group)
                    {
                        ListItem option = new ListItem(item.Text, item.Value);
                        option.Attributes.Add("title", item.Text);
                        Items.Add(option);
                    }
                }
                // In group mode, Columns and SpecialColumns are ignored entirely.
                return;
            }

            // Add the special item first.
            if (SpecialColumns != null)
            {
                // Special items are listed before the ordinary columns, and a null list is simply
                // skipped.
                foreach (PickerItem item in SpecialColumns)
                {
                    defaultItem = new ListItem();
                    defaultItem.Text = item.Text;
                    defaultItem.Attributes.Add("title", defaultItem.Text);
                    defaultItem.Value = item.Value;
                    Items.Add(defaultItem);
                }
            }

            // Add the column.
            if (Columns != null)
            {
                foreach (PickerItem item in Columns)
                {
                    defaultItem = new ListItem();
                    defaultItem.Text = item.Text;
                    defaultItem.Attributes.Add("title", defaultItem.Text);
                    defaultItem.Value = item.Value;
                    Items.Add(defaultItem);
                }
            }
        }
        #endregion
    }
}
