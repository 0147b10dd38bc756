// Stand-in for Microsoft.SharePoint.SPFieldUrl, which no registry serves: a hyperlink or picture column.
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldUrl : SPField
    {
        public SPFieldUrl(SPFieldCollection fields, string fieldName) : base(fields, "URL", fieldName) { }

        public SPFieldUrl(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldUrl(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public SPUrlFieldFormatType DisplayFormat
        {
            get { return SPXml.Get(Xml, "Format") == "Image" ? SPUrlFieldFormatType.Image : SPUrlFieldFormatType.Hyperlink; }
            set { Xml.SetAttributeValue("Format", value.ToString()); }
        }

        public override object GetFieldValue(string value)
        {
            return string.IsNullOrEmpty(value) ? null : new SPFieldUrlValue(value);
        }

        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
                return string.Empty;
            var url = value as SPFieldUrlValue ?? new SPFieldUrlValue(value.ToString());
            return string.IsNullOrEmpty(url.Description) ? url.Url : url.Description;
        }

        public override string GetFieldValueAsHtml(object value)
        {
            if (value == null)
                return string.Empty;
            var url = value as SPFieldUrlValue ?? new SPFieldUrlValue(value.ToString());
            if (DisplayFormat == SPUrlFieldFormatType.Image)
                return "<img src=\"" + HttpUtility.HtmlAttributeEncode(url.Url) + "\" alt=\"" + HttpUtility.HtmlAttributeEncode(url.Description) + "\"/>";
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(url.Url) + "\">" + HttpUtility.HtmlEncode(GetFieldValueAsText(url)) + "</a>";
        }
    }
}
