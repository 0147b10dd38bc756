// Stand-in for Microsoft.SharePoint.WebControls.GroupedItemPicker, which no registry serves:
// moves choices between a candidate list and a result list (selects found by their control IDs);
// the chosen IDs come back in a hidden field ("<ClientID>_data") on post back. Its client side, SharePoint's
// GipInitializeGroup and the Add/Remove it wires, is the stand-in script /_layouts/GroupedItemPicker.js.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class GroupedItemPicker : Control, IPostBackDataHandler
    {
        private readonly List<PickerItem> choices = new List<PickerItem>();
        private readonly List<string> selectedIds = new List<string>();
        private bool m_updateSelectedItems;

        public string GroupControlId { get; set; }
        public string CandidateControlId { get; set; }
        public string ResultControlId { get; set; }
        public string AddButtonId { get; set; }
        public string RemoveButtonId { get; set; }
        public string DescriptionControlId { get; set; }
        public int MinimumWidth { get; set; }
        public IComparer<PickerItem> Comparer { get; set; }

        public IList<string> SelectedIds
        {
            get { return selectedIds; }
        }

        public void Clear()
        {
            choices.Clear();
            selectedIds.Clear();
        }

        public void AddItem(string id, string text, string description, string group)
        {
            PickerItem item = new PickerItem();
            item.Id = id;
            item.Text = text;
            item.Description = description;
            item.Group = group;
            item.Order = choices.Count;
            choices.Add(item);
        }

        public void AddChoice(string id, string text, string description, string group)
        {
            AddItem(id, text, description, group);
        }

        public void AddSelectedItem(string id, string text, string description, string group)
        {
            if (choices.Find(c => c.Id == id) == null)
                AddItem(id, text, description, group);
            if (!selectedIds.Contains(id))
                selectedIds.Add(id);
        }

        public void AddInitialSelection(string id, string text)
        {
            AddSelectedItem(id, text, string.Empty, string.Empty);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID + "_data"];
            if (posted == null)
                return false;
            selectedIds.Clear();
            foreach (string id in posted.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                selectedIds.Add(id);
            m_updateSelectedItems = true;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            FillLists();
            HtmlSelect groups = FindSelect(GroupControlId);
            HtmlSelect candidates = FindSelect(CandidateControlId);
            HtmlSelect results = FindSelect(ResultControlId);
            if (Page != null && candidates != null && results != null)
            {
                // SharePoint's set-up of the picker's client side, with the arguments GipInitializeGroup takes.
                Page.ClientScript.RegisterClientScriptInclude(typeof(GroupedItemPicker), "GroupedItemPicker", "/_layouts/GroupedItemPicker.js");
                Control add = FindByWalking(AddButtonId), remove = FindByWalking(RemoveButtonId), description = FindByWalking(DescriptionControlId);
                string m = ClientID + "_m";
                string script = string.Format("{0} = new Object(); GipInitializeGroup({0},\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}_data\",\"{7}_initial\",\"{7}\",{8},true,true);",
                    m, groups != null ? groups.ClientID : string.Empty, candidates.ClientID, results.ClientID,
                    description != null ? description.ClientID : string.Empty, add != null ? add.ClientID : string.Empty,
                    remove != null ? remove.ClientID : string.Empty, ClientID, MinimumWidth);
                Page.ClientScript.RegisterStartupScript(typeof(GroupedItemPicker), ClientID, script, true);
            }
        }

        // Fills the declared lists with the choices: the group list, the candidates and the chosen items, in order.
        private void FillLists()
        {
            List<PickerItem> ordered = new List<PickerItem>(choices);
            if (Comparer != null)
                ordered.Sort(Comparer);
            HtmlSelect groups = FindSelect(GroupControlId);
            HtmlSelect candidates = FindSelect(CandidateControlId);
            HtmlSelect results = FindSelect(ResultControlId);
            if (groups != null)
                groups.Items.Clear();
            if (candidates != null)
                candidates.Items.Clear();
            if (results != null)
                results.Items.Clear();
            List<PickerItem> selected = new List<PickerItem>();
            foreach (PickerItem item in ordered)
            {
                System.Web.UI.WebControls.ListItem option = new System.Web.UI.WebControls.ListItem(item.Text, item.Id);
                option.Attributes["group"] = item.Group ?? string.Empty;
                option.Attributes["title"] = item.Description ?? string.Empty;
                if (groups != null && groups.Items.FindByValue(option.Attributes["group"]) == null)
                    groups.Items.Add(option.Attributes["group"]);
                if (selectedIds.Contains(item.Id))
                    selected.Add(item);
                else if (candidates != null)
                    candidates.Items.Add(option);
            }
            selected.Sort((a, b) => selectedIds.IndexOf(a.Id).CompareTo(selectedIds.IndexOf(b.Id)));
            if (results != null)
            {
                foreach (PickerItem item in selected)
                {
                    System.Web.UI.WebControls.ListItem option = new System.Web.UI.WebControls.ListItem(item.Text, item.Id);
                    option.Attributes["group"] = item.Group ?? string.Empty;
                    option.Attributes["title"] = item.Description ?? string.Empty;
                    results.Items.Add(option);
                }
            }
        }

        private Control FindByWalking(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            for (Control container = NamingContainer; container != null; container = container.NamingContainer)
            {
                Control found = container.FindControl(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        private HtmlSelect FindSelect(string id)
        {
            return FindByWalking(id) as HtmlSelect;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Again as it renders: a picker built during a callback got its choices after its pre-render step ran.
            FillLists();
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "_data\" id=\"" + ClientID + "_data\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(string.Join("\n", selectedIds)));
            writer.Write("\" />");
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_initial\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(string.Join("\n", selectedIds)));
            writer.Write("\" />");
        }
    }
}
