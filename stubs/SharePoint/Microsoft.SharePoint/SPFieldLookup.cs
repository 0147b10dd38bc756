// Stand-in for Microsoft.SharePoint.SPFieldLookup, which no registry serves: a column whose values point to items of
// another list ("id;#title", several joined by ";#").
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldLookup : SPField
    {
        public SPFieldLookup(SPFieldCollection fields, string fieldName) : base(fields, "Lookup", fieldName) { }

        public SPFieldLookup(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldLookup(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        /// <summary>The id of the looked-up list, as "{guid}" (or "Self", "UserInfo" as SharePoint allows).</summary>
        public string LookupList
        {
            get { return SPXml.Get(Xml, "List", string.Empty); }
            set { Xml.SetAttributeValue("List", value); }
        }

        public Guid LookupWebId
        {
            get
            {
                Guid id = SPXml.GetGuid(Xml, "WebId");
                if (id == Guid.Empty && Collection != null && Collection.Web != null)
                    return Collection.Web.ID;
                return id;
            }
            set { Xml.SetAttributeValue("WebId", value.ToString("D")); }
        }

        public string LookupField
        {
            get { return SPXml.Get(Xml, "ShowField", "Title"); }
            set { Xml.SetAttributeValue("ShowField", value); }
        }

        public bool AllowMultipleValues
        {
            get { return SPXml.GetBool(Xml, "Mult") || TypeAsString.EndsWith("Multi"); }
            set
            {
                SPXml.SetBool(Xml, "Mult", value);
                string type = TypeAsString.Replace("Multi", string.Empty);
                Xml.SetAttributeValue("Type", value ? type + "Multi" : type);
            }
        }

        public bool UnlimitedLengthInDocumentLibrary
        {
            get { return SPXml.GetBool(Xml, "UnlimitedLengthInDocumentLibrary"); }
            set { SPXml.SetBool(Xml, "UnlimitedLengthInDocumentLibrary", value); }
        }

        public bool CountRelated
        {
            get { return SPXml.GetBool(Xml, "CountRelated"); }
            set { SPXml.SetBool(Xml, "CountRelated", value); }
        }

        public string PrimaryFieldId
        {
            get { return SPXml.Get(Xml, "FieldRef"); }
            set { Xml.SetAttributeValue("FieldRef", value); }
        }

        /// <summary>The internal names of the list's lookup columns that depend on this one.</summary>
        public System.Collections.Generic.List<string> GetDependentLookupInternalNames()
        {
            var names = new System.Collections.Generic.List<string>();
            if (Collection == null)
                return names;
            foreach (SPField field in Collection)
            {
                var lookup = field as SPFieldLookup;
                Guid primary;
                if (lookup != null && Guid.TryParse(lookup.PrimaryFieldId, out primary) && primary == Id)
                    names.Add(lookup.InternalName);
            }
            return names;
        }

        public bool IsDependentLookup
        {
            get { return !string.IsNullOrEmpty(PrimaryFieldId); }
        }

        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            if (AllowMultipleValues)
                return new SPFieldLookupValueCollection(value);
            return new SPFieldLookupValue(value);
        }

        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
                return string.Empty;
            var values = value as SPFieldLookupValueCollection ?? new SPFieldLookupValueCollection(value.ToString());
            return string.Join("; ", values.Select(v => v.LookupValue));
        }

        /// <summary>An item id alone is completed with the looked-up item's shown column.</summary>
        internal override string ToStored(object value)
        {
            if (value == null)
                return null;
            if (value is int)
                return (int)value + ";#" + LookupText((int)value);
            string text = base.ToStored(value);
            int id;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                return id + ";#" + LookupText(id);
            return text;
        }

        private string LookupText(int id)
        {
            Guid listId;
            if (Collection == null || Collection.Web == null || !Guid.TryParse(LookupList, out listId))
                return string.Empty;
            SPWeb web = Collection.Web;
            XElement webXml = web.Site.Xml.Descendants("Web").FirstOrDefault(w => SPXml.GetGuid(w, "Id") == LookupWebId) ?? web.Xml;
            XElement list = webXml.Elements("List").FirstOrDefault(l => SPXml.GetGuid(l, "Id") == listId);
            if (list == null)
                return string.Empty;
            var lookupList = SPList.Create(new SPWeb(web.Site, webXml), list);
            XElement item = lookupList.ItemElements().FirstOrDefault(i => SPXml.GetInt(i, "ID") == id);
            if (item == null)
                return string.Empty;
            return Convert.ToString(new SPListItem(lookupList, item)[LookupField], CultureInfo.InvariantCulture);
        }
    }
}
