/*
 * Lets a user sort choices into two result lists, using HTML select lists and buttons found on the
 * page by id. The server keeps the choices and each list's ids. Before rendering, it fills the
 * three select lists from them, registers the client start-up call and writes the two hidden
 * fields. On post back it reads those fields back into the id lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// A grouped item picker with two result lists (on the edit form: list 1 read-only columns, list 2 hidden ones).
    /// The chosen ids come back on post back in the hidden fields "&lt;UniqueID&gt;_data1" and "_data2", one id a line;
    /// DoubleGroupedItemPicker.js moves the choices by its buttons and keeps those fields in step.
    /// </summary>
    public class DoubleGroupedItemPicker : Control, IPostBackDataHandler
    {
        public const string DoubleGroupedItemPickerJS = "DoubleGroupedItemPicker.js";

        private class Choice
        {
            public string Id;
            public string Text;
            public string Description;
            public string Group;
        }

        /// <summary>
        /// Choices in the order added, unique by Id; this order sets the order of options in every
        /// list.
        /// </summary>
        private readonly List<Choice> choices = new List<Choice>();
        /// <summary>
        /// Posted ids replace these lists wholesale, so they may hold ids that no choice carries.
        /// Such ids get no option but are written back into the hidden fields.
        /// </summary>
        private readonly List<string> selected1Ids = new List<string>();
        private readonly List<string> selected2Ids = new List<string>();

        /// <summary>
        /// Server ids of the select lists and buttons, searched from the picker's naming container
        /// outward.
        /// </summary>
        public string CandidateControlId { get; set; }
        public string Result1ControlId { get; set; }
        public string Result2ControlId { get; set; }
        public string Add1ButtonId { get; set; }
        public string Remove1ButtonId { get; set; }
        public string Add2ButtonId { get; set; }
        public string Remove2ButtonId { get; set; }

        public IList<string> Selected1Ids
        {
            get { return selected1Ids; }
        }

        public IList<string> Selected2Ids
        {
            get { return selected2Ids; }
        }

        public void AddItem(string id, string text, string description, string group)
        {
            // A repeated id is ignored, so the text first given for it stays.
            if (choices.Exists(c => c.Id == id))
                return;
            Choice choice = new Choice();
            choice.Id = id;
            choice.Text = text;
            choice.Description = description;
            choice.Group = group;
            choices.Add(choice);
        }

        public void AddSelected1Item(string id, string text)
        {
            AddItem(id, text, string.Empty, string.Empty);
            // The id is taken out of list 2 first, so it ends up in list 1 only, and once.
            selected2Ids.Remove(id);
            if (!selected1Ids.Contains(id))
                selected1Ids.Add(id);
        }

        public void AddSelected2Item(string id, string text)
        {
            AddItem(id, text, string.Empty, string.Empty);
            selected1Ids.Remove(id);
            if (!selected2Ids.Contains(id))
                selected2Ids.Add(id);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted1 = postCollection[UniqueID + "_data1"];
            string posted2 = postCollection[UniqueID + "_data2"];
            // When neither field is posted, as on a first request, the server-set ids stay.
            // Otherwise both lists are replaced, and a missing field empties its list.
            if (posted1 == null && posted2 == null)
                return false;
            selected1Ids.Clear();
            selected2Ids.Clear();
            if (posted1 != null)
                selected1Ids.AddRange(posted1.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            if (posted2 != null)
                selected2Ids.AddRange(posted2.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Needed because no posted field carries the picker's own UniqueID, so otherwise the
            // page would never call LoadPostData.
            if (Page != null)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            FillLists();
            // Built after FillLists. It is empty when any of the three select lists cannot be
            // found, and then no script is registered; the key is ClientID, so each picker
            // registers its own call.
            string script = InitializeScript;
            if (Page != null && script.Length > 0)
                Page.ClientScript.RegisterStartupScript(typeof(DoubleGroupedItemPicker), ClientID, script, true);
        }

        /// <summary>
        /// The call that sets up the picker's client side (DoubleGroupedItemPicker.js), empty without its three lists.
        /// </summary>
        internal string InitializeScript
        {
            get
            {
                HtmlSelect candidates = FindSelect(CandidateControlId);
                HtmlSelect results1 = FindSelect(Result1ControlId);
                HtmlSelect results2 = FindSelect(Result2ControlId);
                if (candidates == null || results1 == null || results2 == null)
                    return string.Empty;
                // Buttons that cannot be found pass an empty id. The last two arguments are the
                // hidden fields' ids, built from ClientID the same way RenderData builds them.
                return string.Format("DoubleGroupedItemPicker_Initialize('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}_data1', '{7}_data2');",
                    candidates.ClientID, results1.ClientID, results2.ClientID, ClientIDOf(Add1ButtonId), ClientIDOf(Remove1ButtonId),
                    ClientIDOf(Add2ButtonId), ClientIDOf(Remove2ButtonId), ClientID);
            }
        }

        // Fills the declared lists: the candidates and the two lists of chosen columns.
        private void FillLists()
        {
            HtmlSelect candidates = FindSelect(CandidateControlId);
            HtmlSelect results1 = FindSelect(Result1ControlId);
            HtmlSelect results2 = FindSelect(Result2ControlId);
            // Clearing first lets Render refill the lists after OnPreRender has already filled
            // them, without doubling the options.
            foreach (HtmlSelect select in new[] { candidates, results1, results2 })
            {
                if (select != null)
                    select.Items.Clear();
            }
            foreach (Choice choice in choices)
            {
                // List 1 is checked first, then list 2; otherwise the choice stays a candidate.
                // Example: choices a, b and c, with b in list 1 and c in list 2, give candidates
                // a, results 1 b and results 2 c. A choice whose target list is missing is
                // skipped.
                HtmlSelect target = selected1Ids.Contains(choice.Id) ? results1
                    : selected2Ids.Contains(choice.Id) ? results2 : candidates;
                if (target != null)
                    target.Items.Add(new System.Web.UI.WebControls.ListItem(choice.Text, choice.Id));
            }
        }

        private string ClientIDOf(string id)
        {
            Control control = FindByWalking(id);
            return control != null ? control.ClientID : string.Empty;
        }

        private HtmlSelect FindSelect(string id)
        {
            return FindByWalking(id) as HtmlSelect;
        }

        private Control FindByWalking(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            // The nearest naming container is searched first and then each enclosing one, so an id
            // in the picker's own container wins over the same id further out.
            for (Control container = NamingContainer; container != null; container = container.NamingContainer)
            {
                Control found = container.FindControl(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Again as it renders: a picker built during a callback got its choices after the page's pre-render.
            FillLists();
            // Only the two hidden fields are written; the select lists and buttons are other
            // controls and render themselves.
            RenderData(writer, "_data1", selected1Ids);
            RenderData(writer, "_data2", selected2Ids);
        }

        private void RenderData(HtmlTextWriter writer, string suffix, List<string> ids)
        {
            // The name uses UniqueID, the key LoadPostData reads, and the id uses ClientID, the
            // one the start-up script is given.
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + suffix + "\" id=\"" + ClientID + suffix + "\" value=\"");
            // Ids are joined with line feeds, a separator LoadPostData splits on, and encoded for
            // the attribute value.
            writer.Write(HttpUtility.HtmlAttributeEncode(string.Join("\n", ids)));
            writer.Write("\" />");
        }
    }
}
