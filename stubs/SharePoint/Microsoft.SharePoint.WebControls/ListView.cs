// Stand-in for Microsoft.SharePoint.WebControls.ListView, which no registry serves:
// renders the items of a list view (ListId, ViewId), those of the folder that the request's RootFolder names on the
// request's list (else the root folder's), as a table of the view's fields, each row with the item's check
// box (its value the item's ID), whose ticked items are SP.ListOperation.Selection's (SP.js); a folder's name column
// is a link to the same view on that folder.
using System;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ListView : SPControl
    {
        private SPList m_list;
        private SPView m_view;

        public string ListId { get; set; }
        public string ViewId { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SPWeb web = GetContextWeb(Context);
            if (web == null || string.IsNullOrEmpty(ListId))
                return;
            m_list = web.Lists[new Guid(ListId)];
            m_view = string.IsNullOrEmpty(ViewId) ? m_list.DefaultView : m_list.GetView(new Guid(ViewId));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (m_list == null || m_view == null)
                return;
            writer.Write("<table class=\"ms-listviewtable\" id=\"" + ClientID + "\" data-list=\"" + m_list.ID.ToString("B") + "\"><tr class=\"ms-viewheadertr\"><th></th>");
            foreach (string fieldName in m_view.ViewFields)
                writer.Write("<th class=\"ms-vh2\">" + HttpUtility.HtmlEncode(m_list.Fields.GetFieldByInternalName(fieldName).Title) + "</th>");
            writer.Write("</tr>");
            SPContext context = SPContext.GetContext(Context);
            SPQuery query = new SPQuery(m_view);
            if (m_list.ID == context.ListId)
                query.Folder = m_list.ParentWeb.GetFolder(context.RootFolderUrl);
            foreach (SPListItem item in m_list.GetItems(query))
            {
                writer.Write("<tr><td class=\"ms-vb-itmcbx\"><input type=\"checkbox\" class=\"s4-itm-cbx\" value=\"" + item.ID
                    + "\" data-fsobjtype=\"" + (item.FileSystemObjectType == SPFileSystemObjectType.Folder ? 1 : 0) + "\" /></td>");
                foreach (string fieldName in m_view.ViewFields)
                {
                    SPField field = m_list.Fields.GetFieldByInternalName(fieldName);
                    object value = item[field.InternalName];
                    string html = value == null ? string.Empty : field.GetFieldValueAsHtml(value);
                    if (item.FileSystemObjectType == SPFileSystemObjectType.Folder && (fieldName.StartsWith("LinkFilename") || fieldName.StartsWith("LinkTitle")))
                        html = "<a href=\"" + HttpUtility.HtmlAttributeEncode(m_view.ServerRelativeUrl + "?RootFolder=" + HttpUtility.UrlEncode(item.Folder.ServerRelativeUrl)) + "\">" + html + "</a>";
                    writer.Write("<td class=\"ms-vb2\">" + html + "</td>");
                }
                writer.Write("</tr>");
            }
            writer.Write("</table>");
        }
    }
}
