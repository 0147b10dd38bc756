// Stand-in for Microsoft.SharePoint.WebPartPages.DataFormWebPart, which no registry serves:
// renders the rows of its data source through its XSL transform (Xsl); without one, as a table.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class DataFormWebPart : WebPart
    {
        private object dataSource;

        public string Xsl { get; set; }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        protected virtual XDocument GetRows()
        {
            XElement rows = new XElement("Rows");
            IEnumerable data = dataSource as IEnumerable;
            DataTable table = dataSource as DataTable;
            if (table != null)
                data = table.DefaultView;
            if (data == null)
                return new XDocument(new XElement("dsQueryResponse", rows));
            foreach (object record in data)
            {
                XElement row = new XElement("Row");
                DataRowView view = record as DataRowView;
                if (view != null)
                {
                    foreach (DataColumn column in view.Row.Table.Columns)
                        row.SetAttributeValue(XmlConvert.EncodeLocalName(column.ColumnName), Convert.ToString(view[column.ColumnName]));
                }
                else
                {
                    foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(record))
                        row.SetAttributeValue(XmlConvert.EncodeLocalName(property.Name), Convert.ToString(property.GetValue(record)));
                }
                rows.Add(row);
            }
            return new XDocument(new XElement("dsQueryResponse", rows));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            XDocument rows = GetRows();
            if (string.IsNullOrEmpty(Xsl))
            {
                writer.Write("<table class=\"ms-listviewtable\">");
                foreach (XElement row in rows.Root.Element("Rows").Elements("Row"))
                {
                    writer.Write("<tr>");
                    foreach (XAttribute attribute in row.Attributes())
                        writer.Write("<td class=\"ms-vb2\">" + HttpUtility.HtmlEncode(attribute.Value) + "</td>");
                    writer.Write("</tr>");
                }
                writer.Write("</table>");
                return;
            }
            XslCompiledTransform transform = new XslCompiledTransform();
            using (XmlReader xslReader = XmlReader.Create(new StringReader(Xsl)))
                transform.Load(xslReader);
            StringBuilder output = new StringBuilder();
            // The transform gets no argument list, so the stylesheet's parameters keep their XSL
            // defaults. SharePoint's DataFormWebPart passes values to them from its
            // ParameterBindings.
            using (XmlReader input = rows.CreateReader())
            using (StringWriter text = new StringWriter(output))
                transform.Transform(input, null, text);
            writer.Write(output.ToString());
        }
    }
}
