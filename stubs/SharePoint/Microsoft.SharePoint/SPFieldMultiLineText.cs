// Stand-in for Microsoft.SharePoint.SPFieldMultiLineText, which no registry serves: multiple lines of (rich) text.
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldMultiLineText : SPField
    {
        public SPFieldMultiLineText(SPFieldCollection fields, string fieldName) : base(fields, "Note", fieldName) { }

        public SPFieldMultiLineText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldMultiLineText(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public bool RichText
        {
            get { return SPXml.GetBool(Xml, "RichText"); }
            set { SPXml.SetBool(Xml, "RichText", value); }
        }

        public SPRichTextMode RichTextMode
        {
            get
            {
                SPRichTextMode mode;
                return Enum.TryParse(SPXml.Get(Xml, "RichTextMode", "Compatible"), out mode) ? mode : SPRichTextMode.Compatible;
            }
            set { Xml.SetAttributeValue("RichTextMode", value.ToString()); }
        }

        public bool AppendOnly
        {
            get { return SPXml.GetBool(Xml, "AppendOnly"); }
            set { SPXml.SetBool(Xml, "AppendOnly", value); }
        }

        public bool UnlimitedLengthInDocumentLibrary
        {
            get { return SPXml.GetBool(Xml, "UnlimitedLengthInDocumentLibrary"); }
            set { SPXml.SetBool(Xml, "UnlimitedLengthInDocumentLibrary", value); }
        }

        /// <summary>The text without its markup for rich text.</summary>
        public override string GetFieldValueAsText(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            return RichText ? HttpUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty)) : text;
        }

        public override string GetFieldValueAsHtml(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            return RichText ? text : HttpUtility.HtmlEncode(text).Replace("\n", "<br/>");
        }
    }
}
