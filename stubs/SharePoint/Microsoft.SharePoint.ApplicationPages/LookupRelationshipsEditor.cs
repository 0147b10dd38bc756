// Stand-in for Microsoft.SharePoint.ApplicationPages.LookupRelationshipsEditor, which no registry serves:
// the "relationship" section of a lookup column's settings (_controltemplates/LookupRelationshipsEditor.ascx):
// whether the lookup enforces its relationship (the column's RelationshipDeleteBehavior "Restrict", indexed),
// written to the column's schema for the caller's Update.
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class LookupRelationshipsEditor : UserControl
    {
        private CheckBox enforce;
        private string allowMultipleClientId;

        public void InitializeWithField(SPFieldLookup field, string allowMultipleValuesClientId, bool showRelationshipSection)
        {
            EnsureChildControls();
            allowMultipleClientId = allowMultipleValuesClientId;
            enforce.Checked = field != null && (string)field.Xml.Attribute("RelationshipDeleteBehavior") == "Restrict";
            Visible = showRelationshipSection;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            HtmlGenericControl section = new HtmlGenericControl("div");
            section.ID = "inputSectionLookupRelationships";
            enforce = new CheckBox();
            enforce.ID = "cbxEnforceRelationship";
            enforce.Text = "Enforce relationship behavior";
            section.Controls.Add(enforce);
            Controls.Add(section);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!string.IsNullOrEmpty(allowMultipleClientId))
            {
                Page.ClientScript.RegisterStartupScript(typeof(LookupRelationshipsEditor), ClientID,
                    "(function(){var m=document.getElementById('" + allowMultipleClientId + "'),e=document.getElementById('" + enforce.ClientID
                    + "');if(m&&e){var f=function(){e.disabled=m.checked;if(m.checked)e.checked=false;};m.onclick=f;f();}})();", true);
            }
        }

        /// <summary>
        /// The stub has only one check box, so the column gets either Restrict or None;
        /// SharePoint's relationship section also lets the user choose Cascade delete.
        /// </summary>
        internal void OnSaveChange(SPFieldLookup field)
        {
            EnsureChildControls();
            bool enforced = enforce.Checked && !field.AllowMultipleValues;
            field.Xml.SetAttributeValue("RelationshipDeleteBehavior", enforced ? "Restrict" : "None");
            field.Xml.SetAttributeValue("Indexed", enforced ? "TRUE" : "FALSE");
        }
    }
}
