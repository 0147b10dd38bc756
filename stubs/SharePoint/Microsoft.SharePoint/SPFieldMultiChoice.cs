// Stand-in for Microsoft.SharePoint.SPFieldMultiChoice, which no registry serves: a column whose values are taken
// from a list of choices (several at once; SPFieldChoice takes one).
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldMultiChoice : SPField
    {
        public SPFieldMultiChoice(SPFieldCollection fields, string fieldName) : base(fields, "MultiChoice", fieldName) { }

        public SPFieldMultiChoice(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldMultiChoice(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        private StringCollection choices;

        /// <summary>The choices; changes to the collection are written to the schema on Update().</summary>
        public StringCollection Choices
        {
            get
            {
                if (choices == null)
                {
                    choices = new StringCollection();
                    XElement element = Xml.Element("CHOICES");
                    if (element != null)
                        foreach (XElement choice in element.Elements("CHOICE"))
                            choices.Add(choice.Value);
                }
                return choices;
            }
        }

        internal override void WriteSchema()
        {
            if (choices == null)
                return;
            XElement element = SPXml.Child(Xml, "CHOICES");
            element.RemoveNodes();
            foreach (string choice in choices)
                element.Add(new XElement("CHOICE", choice));
        }

        public bool FillInChoice
        {
            get { return SPXml.GetBool(Xml, "FillInChoice"); }
            set { SPXml.SetBool(Xml, "FillInChoice", value); }
        }

        public string Mappings
        {
            get { XElement mappings = Xml.Element("MAPPINGS"); return mappings == null ? null : mappings.ToString(); }
        }

        public override object GetFieldValue(string value)
        {
            return string.IsNullOrEmpty(value) ? null : new SPFieldMultiChoiceValue(value);
        }

        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
                return string.Empty;
            var choices = value as SPFieldMultiChoiceValue ?? new SPFieldMultiChoiceValue(value.ToString());
            return string.Join("; ", Enumerable.Range(0, choices.Count).Select(i => choices[i]));
        }

        internal override string ToStored(object value)
        {
            if (value == null)
                return null;
            string text = value.ToString();
            if (TypeAsString == "MultiChoice" && !text.StartsWith(";#") && text.Length > 0)
                return new SPFieldMultiChoiceValue(new[] { text }).ToString();
            return text;
        }
    }
}
