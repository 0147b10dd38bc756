// Stand-in for Microsoft.SharePoint.ApplicationPages.ViewNewPage, which no registry serves: _layouts/ViewNew.aspx?List=,
// a new view of the list (spList) from its columns (spFields), the default view's columns checked (a blank view, not
// one based on an existing view: spView stays null); OK adds the view with the name (ViewName) and the checked columns
// (ShouldDisplay) and goes to it.
using System;
using System.Linq;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class ViewNewPage : LayoutsPageBase
    {
        protected SPList spList;
        protected SPView spView;
        protected SPFieldCollection spFields;
        protected bool bBasedOnExistingView;
        protected TextBox ViewName;

        protected override SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.ManagePersonalViews; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            spList = SPContext.Current.List;
            spFields = spList.Fields;
        }

        protected void BtnOK_Click(object sender, EventArgs e)
        {
            string name = ViewName.Text.Trim();
            if (name.Length == 0)
                return;
            string[] shown = Request.Form.GetValues("ShouldDisplay") ?? new string[0];
            var view = new XElement("View", new XAttribute("ID", Guid.NewGuid().ToString("B")),
                new XAttribute("DisplayName", name), new XAttribute("Url", name + ".aspx"),
                new XElement("ViewFields", shown.Select(f => new XElement("FieldRef", new XAttribute("Name", f)))));
            SPXml.Child(spList.Xml, "Views").Add(view);
            SPFarm.Local.Save();
            Response.Redirect(new SPView(spList, view).ServerRelativeUrl, false);
        }
    }
}
