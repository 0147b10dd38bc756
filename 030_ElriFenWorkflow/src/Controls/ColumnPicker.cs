/*
 * Fills a drop-down with the values a workflow text can refer to, building them again on each bind
 * from the list, the workflow and the special values. DataSource builds the groups each time it is
 * read, and DataBind turns them into items: a blank first row, then a disabled header row per
 * group, then that group's items. While adding items, DataBind fills referenceTags in step with
 * them. ListID, WorkflowID and FilterType live in view state and survive postbacks. CurrentField,
 * the group titles and InitSelectedValue must be set again on each request before DataBind.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using PickerItem = ElriFen.SharePoint.WebControls.PickerItem;

namespace ElriFen.Workflow.Controls
{
    /// <summary>
    /// The picker of a workflow text: the special values, the workflow's variables and the list's
    /// columns (those of FilterType when set), each group under its title. ReferenceTags holds one
    /// tag per offered item, so that the picked value can be recorded as a reference.
    /// </summary>
    public class ColumnPicker : DropDownList
    {
        /// <summary>
        /// Cleared and refilled by each DataBind with one tag per selectable item, in item order.
        /// The blank row and the group headers get no tag, so an index here is not an index into
        /// Items.
        /// </summary>
        private readonly ReferenceTagCollection referenceTags = new ReferenceTagCollection();

        public Guid ListID
        {
            // Unset view state reads as Guid.Empty, which DataSource takes as "no list": the
            // special group is then built with a null list, and the columns group is left out.
            get { return ViewState["ListID"] == null ? Guid.Empty : (Guid)ViewState["ListID"]; }
            set { ViewState["ListID"] = value; }
        }

        public string WorkflowID
        {
            get { return (string)ViewState["WorkflowID"]; }
            set { ViewState["WorkflowID"] = value; }
        }

        /// <summary>The column the text is for; set, only the columns of its type are offered.</summary>
        public SPField CurrentField { get; set; }

        /// <summary>The type of value wanted (Invalid: any).</summary>
        public SPFieldType FilterType
        {
            get { return ViewState["FilterType"] == null ? SPFieldType.Invalid : (SPFieldType)ViewState["FilterType"]; }
            set { ViewState["FilterType"] = value; }
        }

        public string ColumnGroupTitle { get; set; }

        public string VariableGroupTitle { get; set; }

        public string SpecialGroupTitle { get; set; }

        /// <summary>The value to select when the picker is bound.</summary>
        public string InitSelectedValue { get; set; }

        public ReferenceTagCollection ReferenceTags
        {
            get { return referenceTags; }
        }

        /// <summary>The offered items in groups, made from the list, the workflow and the special values.</summary>
        public new PickerItemGroupCollection DataSource
        {
            get
            {
                PickerItemGroupCollection groups = new PickerItemGroupCollection();
                // Every read of DataSource queries the web and builds new groups, so DataBind
                // reads it only once.
                SPList list = ListID == Guid.Empty ? null : SPContext.Current.Web.Lists.GetList(ListID, false);

                // A group title falls back to fixed English text only when its property is null;
                // an empty string is kept as given.
                PickerItemGroup special = new PickerItemGroup(SpecialGroupTitle ?? "Special");
                SpecialColumnHandler specialHandler = new SpecialColumnHandler(list, null, new WorkflowKeyWords());
                special.AddRange(specialHandler.GetSpecialColumnList(new SpecialPickerItemFormater(new WorkflowKeyWords())));
                groups.Add(special);

                // Without a workflow ID the variables group is left out. With one, the group is
                // added even when the lookup returns null, so an empty header can show.
                if (!string.IsNullOrEmpty(WorkflowID))
                {
                    PickerItemGroup variables = new PickerItemGroup(VariableGroupTitle ?? "Variables");
                    // Invalid means any type, so all variables are offered; any other type is
                    // passed on to narrow the list.
                    List<PickerItem> items = FilterType == SPFieldType.Invalid
                        ? WorkflowUtility.GetWorkflowVariableList(WorkflowID)
                        : WorkflowUtility.GetWorkflowVariableList(WorkflowID, FilterType);
                    if (items != null)
                    {
                        variables.AddRange(items);
                    }
                    groups.Add(variables);
                }

                if (list != null)
                {
                    PickerItemGroup columns = new PickerItemGroup(ColumnGroupTitle ?? "Columns");
                    ColumnHandler columnHandler = new ColumnHandler(list, null, new WorkflowKeyWords());
                    // With CurrentField set, the columns come from GetColumnListByFilterField on
                    // that field, and FilterType plays no part here. Without it, every column is
                    // offered through the formatter.
                    columns.AddRange(CurrentField == null ? columnHandler.GetColumnList(new ColumnPickerItemFormater("", new WorkflowKeyWords())) : columnHandler.GetColumnListByFilterField(CurrentField));
                    groups.Add(columns);
                }
                return groups;
            }
        }

        public override void DataBind()
        {
            Items.Clear();
            referenceTags.Clear();
            // The blank first row, with an empty value, lets the picker show no choice.
            Items.Add(new ListItem(string.Empty, string.Empty));
            foreach (PickerItemGroup group in DataSource)
            {
                // Headers carry an empty value and the disabled attribute, so they can't be
                // picked. FindByValue on an empty value finds the blank first row before any
                // header.
                ListItem header = new ListItem(group.GroupName, string.Empty);
                header.Attributes.Add("disabled", "disabled");
                Items.Add(header);
                foreach (PickerItem item in group)
                {
                    Items.Add(new ListItem(item.Text, item.Value));
                    referenceTags.Add(TagOf(item));
                }
            }
            // The value is applied only when an item has it, because setting SelectedValue to a
            // value no item has makes the list control throw.
            if (!string.IsNullOrEmpty(InitSelectedValue) && Items.FindByValue(InitSelectedValue) != null)
            {
                SelectedValue = InitSelectedValue;
            }
        }

        /// <summary>
        /// Kinds are tried in this order. Variable items are recognised by their type. Next come
        /// values whose bracket-trimmed form names a special field; "[X]" is checked as "X".
        /// Everything else becomes a column tag of ListID, written in the braced "B" GUID form.
        /// </summary>
        private ReferenceTag TagOf(PickerItem item)
        {
            VariablePickerItem variable = item as VariablePickerItem;
            if (variable != null)
            {
                return new VariableReferenceTag(item.Text, item.Value) { RelatedVariable = variable.Variable };
            }
            if (SpecialColumnHandler.IsSpecialField(item.Value.Trim('[', ']')))
            {
                return new SpecialReferenceTag(item.Text, item.Value);
            }
            return new ColumnReferenceTag(item.Text, item.Value) { ListId = ListID.ToString("B") };
        }
    }
}
