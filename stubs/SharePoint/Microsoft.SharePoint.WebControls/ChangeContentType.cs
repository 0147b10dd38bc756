// Stand-in for Microsoft.SharePoint.WebControls.ChangeContentType, which no registry serves: the content type choice of
// a list form, a drop-down (ID ContentTypeChoice) of the list's content types but folders and hidden ones, showing the
// request's ContentTypeId or else the item's; choosing another opens the form again with ContentTypeId in its query
// (SharePoint's onchange calls core.js's ChangeContentType, which does so).
using System.Web.UI.WebControls;
using WebListItem = System.Web.UI.WebControls.ListItem;

namespace Microsoft.SharePoint.WebControls
{
    public class ChangeContentType : FormComponent
    {
        protected override void CreateChildControls()
        {
            Controls.Clear();
            DropDownList choice = new DropDownList();
            choice.ID = "ContentTypeChoice";
            Controls.Add(choice);
            SPList list = List;
            if (list == null)
                return;
            foreach (SPContentType contentType in list.ContentTypes)
            {
                if (!contentType.Hidden && !contentType.Id.IsChildOf(SPBuiltInContentTypeId.Folder))
                    choice.Items.Add(new WebListItem(contentType.Name, contentType.Id.ToString()));
            }
            string current = Page.Request["ContentTypeId"];
            if (string.IsNullOrEmpty(current) && ListItem != null && ListItem.ContentType != null)
                current = ListItem.ContentType.Id.ToString();
            WebListItem selected = choice.Items.FindByValue(current ?? string.Empty);
            if (selected != null)
                selected.Selected = true;
            choice.Attributes["onchange"] = "var u = window.location.href.replace(/([?&])ContentTypeId=[^&#]*&?/, '$1').replace(/[?&]$/, '');"
                + " window.location.href = u + (u.indexOf('?') < 0 ? '?' : '&') + 'ContentTypeId=' + encodeURIComponent(this.value);";
        }
    }
}
