// Stand-in for Microsoft.SharePoint.WebPartPages.XsltListViewWebPart, which no registry serves:
// a list view web part whose rows are the list's items in its view.
using System;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class XsltListViewWebPart : DataFormWebPart
    {
        public Guid ListId { get; set; }
        public string ViewGuid { get; set; }
        public bool DisableColumnFiltering { get; set; }

        protected override XDocument GetRows()
        {
            if (DataSource != null || ListId == Guid.Empty)
                return base.GetRows();
            SPWeb web = Microsoft.SharePoint.WebControls.SPControl.GetContextWeb(Context);
            XElement rows = new XElement("Rows");
            if (web != null)
            {
                SPList list = web.Lists[ListId];
                SPView view = string.IsNullOrEmpty(ViewGuid) ? list.DefaultView : list.GetView(new Guid(ViewGuid));
                foreach (SPListItem item in list.GetItems(view))
                {
                    XElement row = new XElement("Row", new XAttribute("ID", item.ID));
                    foreach (string fieldName in view.ViewFields)
                    {
                        SPField field = list.Fields.GetFieldByInternalName(fieldName);
                        object value = item[field.InternalName];
                        row.SetAttributeValue(XmlConvert.EncodeLocalName(field.InternalName), value == null ? string.Empty : field.GetFieldValueAsText(value));
                    }
                    rows.Add(row);
                }
            }
            return new XDocument(new XElement("dsQueryResponse", rows));
        }
    }
}
