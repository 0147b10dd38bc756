// Stand-in for Microsoft.SharePoint.WebControls.GroupedItemPicker, which no registry serves:
// moves choices between a candidate list and a result list (selects found by their control IDs);
// the chosen IDs come back in a hidden field ("<ClientID>_data") on post back.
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
            foreach (string id in posted.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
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
            List<PickerItem> ordered = new List<PickerItem>(choices);
            if (Comparer != null)
                ordered.Sort(Comparer);
            HtmlSelect candidates = FindSelect(CandidateControlId);
            HtmlSelect results = FindSelect(ResultControlId);
            if (candidates != null)
                candidates.Items.Clear();
            if (results != null)
                results.Items.Clear();
            List<PickerItem> selected = new List<PickerItem>();
            foreach (PickerItem item in ordered)
            {
                System.Web.UI.WebControls.ListItem option = new System.Web.UI.WebControls.ListItem(item.Text, item.Id);
                if (selectedIds.Contains(item.Id))
                    selected.Add(item);
                else if (candidates != null)
                    candidates.Items.Add(option);
            }
            selected.Sort((a, b) => selectedIds.IndexOf(a.Id).CompareTo(selectedIds.IndexOf(b.Id)));
            if (results != null)
            {
                foreach (PickerItem item in selected)
                    results.Items.Add(new System.Web.UI.WebControls.ListItem(item.Text, item.Id));
            }
        }

        private HtmlSelect FindSelect(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            for (Control container = NamingContainer; container != null; container = container.NamingContainer)
            {
                HtmlSelect select = container.FindControl(id) as HtmlSelect;
                if (select != null)
                    return select;
            }
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "_data\" id=\"" + ClientID + "_data\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(string.Join("\n", selectedIds)));
            writer.Write("\" />");
        }
    }
}
