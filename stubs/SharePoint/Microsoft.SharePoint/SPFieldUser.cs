// Stand-in for Microsoft.SharePoint.SPFieldUser, which no registry serves: a lookup to the site's users and groups.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldUser : SPFieldLookup
    {
        public SPFieldUser(SPFieldCollection fields, string fieldName) : base(fields, "User", fieldName) { }

        public SPFieldUser(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldUser(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public SPFieldUserSelectionMode SelectionMode
        {
            get { return SPXml.Get(Xml, "UserSelectionMode") == "PeopleAndGroups" ? SPFieldUserSelectionMode.PeopleAndGroups : SPFieldUserSelectionMode.PeopleOnly; }
            set { Xml.SetAttributeValue("UserSelectionMode", value.ToString()); }
        }

        public int SelectionGroup
        {
            get { return SPXml.GetInt(Xml, "UserSelectionScope"); }
            set { Xml.SetAttributeValue("UserSelectionScope", value); }
        }

        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            SPWeb web = Collection == null ? null : Collection.Web;
            if (AllowMultipleValues)
                return new SPFieldUserValueCollection(web, value);
            return new SPFieldUserValue(web, value);
        }

        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
                return string.Empty;
            var values = value as SPFieldLookupValueCollection ?? new SPFieldLookupValueCollection(value.ToString());
            return string.Join("; ", values.Select(v => v.LookupValue));
        }

        internal override string ToStored(object value)
        {
            if (value is SPFieldLookupValue || value is SPFieldLookupValueCollection || value is string || value == null)
                return value == null ? null : value.ToString();
            return base.ToStored(value);
        }
    }
}
