// Stand-in for Microsoft.SharePoint.WebControls.EntityEditor, which no registry serves:
// a text box of entries separated by ';' that are resolved one by one (ValidateEntity) on post back.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class EntityEditor : WebControl, IPostBackDataHandler, IValidator
    {
        private ArrayList entities = new ArrayList();
        private bool isValid = true;

        public EntityEditor()
        {
            MultiSelect = true;
            AllowTypeIn = true;
            AllowEmpty = true;
            ValidatorEnabled = true;
        }

        public bool MultiSelect { get; set; }
        public int MaximumEntities { get; set; }
        public bool AllowEmpty { get; set; }
        public bool ValidatorEnabled { get; set; }
        public string ErrorMessage { get; set; }

        // Whether entries may be typed into the box (otherwise only picked from the dialog).
        public bool AllowTypeIn { get; set; }

        // Client script run after the editor's call back has resolved the entries (a pick), not as the page loads.
        public string AfterCallbackClientScript { get; set; }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public ArrayList Entities
        {
            get { return entities; }
        }

        public ArrayList ResolvedEntities
        {
            get
            {
                ArrayList resolved = new ArrayList();
                foreach (PickerEntity entity in entities)
                {
                    if (entity.IsResolved)
                        resolved.Add(entity);
                }
                return resolved;
            }
        }

        public ArrayList Accounts
        {
            get
            {
                ArrayList accounts = new ArrayList();
                foreach (PickerEntity entity in ResolvedEntities)
                    accounts.Add(entity.Key);
                return accounts;
            }
        }

        public string CommaSeparatedAccounts
        {
            get { return string.Join(",", (string[])Accounts.ToArray(typeof(string))); }
            set { SetEntries(value, ','); }
        }

        public virtual PickerEntity ValidateEntity(PickerEntity needsValidation)
        {
            needsValidation.IsResolved = !string.IsNullOrEmpty(needsValidation.Key);
            if (string.IsNullOrEmpty(needsValidation.DisplayText))
                needsValidation.DisplayText = needsValidation.Key;
            return needsValidation;
        }

        public virtual void Validate()
        {
            isValid = true;
            if (!ValidatorEnabled)
                return;
            foreach (PickerEntity entity in entities)
            {
                if (!entity.IsResolved)
                {
                    isValid = false;
                    ErrorMessage = "No exact match was found for '" + entity.DisplayText + "'.";
                    return;
                }
            }
            if (!AllowEmpty && entities.Count == 0)
            {
                isValid = false;
                ErrorMessage = "You must specify a value for this required field.";
            }
            else if ((!MultiSelect && entities.Count > 1) || (MaximumEntities > 0 && entities.Count > MaximumEntities))
            {
                isValid = false;
                ErrorMessage = "You are only allowed to enter " + (MultiSelect ? MaximumEntities : 1) + " item(s).";
            }
        }

        private void SetEntries(string text, params char[] separators)
        {
            entities = new ArrayList();
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string part in text.Split(separators, StringSplitOptions.RemoveEmptyEntries))
            {
                string key = part.Trim();
                if (key.Length == 0)
                    continue;
                PickerEntity entity = new PickerEntity();
                entity.Key = key;
                entity.DisplayText = key;
                entities.Add(ValidateEntity(entity));
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID];
            if (posted == null)
                return false;
            SetEntries(posted, ';', '\n');
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
                Page.Validators.Add(this);
            }
        }

        protected override void OnUnload(EventArgs e)
        {
            if (Page != null)
                Page.Validators.Remove(this);
            base.OnUnload(e);
        }

        /// <summary>
        /// This stub writes one plain text input holding the entries joined by "; " and reads that
        /// text back in LoadPostData. SharePoint's EntityEditor instead renders an editable area
        /// with hidden fields that carry the entities' data, plus Check Names and Browse buttons.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder text = new StringBuilder();
            foreach (PickerEntity entity in entities)
            {
                if (text.Length > 0)
                    text.Append("; ");
                text.Append(entity.IsResolved ? entity.Key : entity.DisplayText);
            }
            writer.Write("<span id=\"" + ClientID + "\" class=\"ms-entity-editor\">");
            writer.Write("<input type=\"text\" class=\"ms-input\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_input\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(text.ToString()));
            writer.Write("\"");
            if (!Enabled)
                writer.Write(" disabled=\"disabled\"");
            else if (!AllowTypeIn)
                writer.Write(" readonly=\"readonly\"");
            writer.Write(" />");
            if (!isValid && !string.IsNullOrEmpty(ErrorMessage))
                writer.Write("<br/><span class=\"ms-error\">" + HttpUtility.HtmlEncode(ErrorMessage) + "</span>");
            writer.Write("</span>");
        }
    }
}
