// Stand-in for Microsoft.SharePoint.WebPartPages.XsltListViewWebPart, which no registry serves:
// a list view web part whose rows are the list's items in its view. Before rendering it takes its list and view as
// an SPDataSource and data-binds, so that DataBinding handlers can change the data source's SelectCommand.
using System;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class XsltListViewWebPart : DataFormWebPart
    {
        public Guid ListId { get; set; }
        public string ViewGuid { get; set; }
        public bool DisableColumnFiltering { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (DataSource != null || ListId == Guid.Empty)
                return;
            SPWeb web = SPControl.GetContextWeb(Context);
            if (web == null)
                return;
            SPList list = web.Lists[ListId];
            SPView view = string.IsNullOrEmpty(ViewGuid) ? list.DefaultView : list.GetView(new Guid(ViewGuid));
            SPDataSource source = new SPDataSource();
            source.List = list;
            source.SelectCommand = new SPQuery(view).ViewXml;
            DataSource = source;
            DataBind();
        }

        protected override XDocument GetRows()
        {
            SPDataSource source = DataSource as SPDataSource;
            if (source == null)
                return base.GetRows();
            XElement rows = new XElement("Rows");
            SPQuery query = source.GetQuery();
            foreach (SPListItem item in source.List.GetItems(query))
            {
                XElement row = new XElement("Row", new XAttribute("ID", item.ID));
                foreach (string fieldName in query.ViewFieldNames())
                {
                    SPField field = source.List.Fields.GetFieldByInternalName(fieldName);
                    object value = item[field.InternalName];
                    row.SetAttributeValue(XmlConvert.EncodeLocalName(field.InternalName), value == null ? string.Empty : field.GetFieldValueAsText(value));
                }
                rows.Add(row);
            }
            return new XDocument(new XElement("dsQueryResponse", rows));
        }
    }
}
