// Stand-in for Microsoft.SharePoint.SPFieldCollection, which no registry serves: the columns of a web, a list or a
// content type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFieldCollection : SPBaseCollection
    {
        private readonly XElement owner;
        private readonly List<XElement> elements;
        private readonly Dictionary<XElement, KeyValuePair<string, SPField>> made = new Dictionary<XElement, KeyValuePair<string, SPField>>();

        internal SPFieldCollection(SPWeb web, XElement fieldsElement, SPList list, List<XElement> elements = null)
        {
            Web = web;
            owner = fieldsElement;
            List = list;
            this.elements = elements;
        }

        public SPWeb Web { get; private set; }

        public SPList List { get; private set; }

        private IEnumerable<XElement> Elements
        {
            get { return elements ?? owner.Elements("Field"); }
        }

        /// <summary>The collection's object for that column: one per column (and type), so a change a caller makes to it
        /// without Update stays with this collection, as SharePoint's in-memory columns do.</summary>
        private SPField Make(XElement element)
        {
            string type = SPXml.Get(element, "Type", "Text");
            KeyValuePair<string, SPField> field;
            if (!made.TryGetValue(element, out field) || field.Key != type)
                made[element] = field = new KeyValuePair<string, SPField>(type, SPField.Create(this, element));
            return field.Value;
        }

        private List<SPField> All()
        {
            return Elements.Select(Make).ToList();
        }

        public override int Count { get { return Elements.Count(); } }

        public SPField this[int index] { get { return Make(Elements.ElementAt(index)); } }

        public SPField this[Guid id]
        {
            get
            {
                SPField field = TryGetFieldByID(id);
                if (field == null)
                    throw new ArgumentException("Value does not fall within the expected range.");
                return field;
            }
        }

        /// <summary>A column by its display name (then by its internal name).</summary>
        public SPField this[string strDisplayName]
        {
            get
            {
                SPField field = Find(strDisplayName);
                if (field == null)
                    throw new ArgumentException("Value does not fall within the expected range.");
                return field;
            }
        }

        public string SchemaXml
        {
            get { return new XElement("Fields", Elements).ToString(SaveOptions.DisableFormatting); }
        }

        internal SPField Find(string name)
        {
            List<SPField> fields = All();
            return fields.FirstOrDefault(f => f.Title == name)
                ?? fields.FirstOrDefault(f => f.InternalName == name)
                ?? fields.FirstOrDefault(f => string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase));
        }

        public SPField TryGetFieldByID(Guid id)
        {
            XElement field = Elements.FirstOrDefault(e => SPXml.GetGuid(e, "ID") == id);
            return field == null ? null : Make(field);
        }

        public SPField GetField(string strName)
        {
            SPField field = Find(strName) ?? TryGetFieldByStaticName(strName);
            if (field == null)
                throw new ArgumentException("Value does not fall within the expected range.");
            return field;
        }

        public SPField GetFieldByInternalName(string strName)
        {
            XElement field = Elements.FirstOrDefault(e => SPXml.Get(e, "Name") == strName);
            if (field == null)
                throw new ArgumentException("Value does not fall within the expected range.");
            return Make(field);
        }

        public SPField TryGetFieldByStaticName(string staticName)
        {
            XElement field = Elements.FirstOrDefault(e => SPXml.Get(e, "StaticName", SPXml.Get(e, "Name")) == staticName);
            return field == null ? null : Make(field);
        }

        public bool Contains(Guid id)
        {
            return Elements.Any(e => SPXml.GetGuid(e, "ID") == id);
        }

        public bool ContainsField(string fieldName)
        {
            return Find(fieldName) != null;
        }

        public bool ContainsFieldWithStaticName(string staticName)
        {
            return TryGetFieldByStaticName(staticName) != null;
        }

        /// <summary>Adds a column of the given type; returns its internal name.</summary>
        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            var created = new SPField(this, type.ToString(), strDisplayName);
            SPXml.SetBool(created.Xml, "Required", bRequired);
            return AddElement(created.Xml, SPAddFieldOptions.Default);
        }

        public string Add(SPField field)
        {
            field.WriteSchema();
            string name = AddElement(field.Xml, SPAddFieldOptions.Default);
            field.Collection = this;
            field.OnAdded(SPAddFieldOptions.Default);
            return name;
        }

        public string AddFieldAsXml(string strXml)
        {
            return AddFieldAsXml(strXml, false, SPAddFieldOptions.Default);
        }

        public string AddFieldAsXml(string schemaXml, bool addToDefaultView, SPAddFieldOptions op)
        {
            XElement schema = XElement.Parse(schemaXml);
            if (schema.Attribute("ID") == null)
                schema.SetAttributeValue("ID", Guid.NewGuid().ToString("B"));
            string display = SPXml.Get(schema, "DisplayName") ?? SPXml.Get(schema, "Name");
            if (schema.Attribute("DisplayName") == null)
                schema.SetAttributeValue("DisplayName", display);
            // A Name already in the schema is always kept here, with or without
            // AddFieldInternalNameHint; SharePoint, without that option, makes the internal name
            // from the display name instead.
            if (schema.Attribute("Name") == null || (op & SPAddFieldOptions.AddFieldInternalNameHint) == 0 && schema.Attribute("StaticName") == null)
                schema.SetAttributeValue("Name", SPXml.Get(schema, "Name") ?? InternalNameOf(display));
            string name = AddElement(schema, op);
            if (addToDefaultView && List != null && List.DefaultView != null)
            {
                SPView view = List.DefaultView;
                view.ViewFields.Add(name);
                view.Update();
            }
            return name;
        }

        public string AddLookup(string displayName, Guid lookupListId, bool bRequired)
        {
            return AddLookup(displayName, lookupListId, Web.ID, bRequired);
        }

        public string AddLookup(string displayName, Guid lookupListId, Guid lookupWebId, bool bRequired)
        {
            var field = new SPFieldLookup(this, displayName);
            field.LookupList = lookupListId.ToString("B");
            field.LookupWebId = lookupWebId;
            SPXml.SetBool(field.Xml, "Required", bRequired);
            return AddElement(field.Xml, SPAddFieldOptions.Default);
        }

        /// <summary>A new column of the type, not added yet (SPFieldCollection.Add stores it).</summary>
        public SPField CreateNewField(string typeName, string displayName)
        {
            string name = InternalNameOf(displayName);
            return SPField.Create(this, new XElement("Field",
                new XAttribute("ID", Guid.NewGuid().ToString("B")),
                new XAttribute("Type", typeName),
                new XAttribute("Name", name),
                new XAttribute("StaticName", name),
                new XAttribute("DisplayName", displayName)));
        }

        public void Delete(string strName)
        {
            GetField(strName).Delete();
        }

        public override IEnumerator GetEnumerator()
        {
            return All().GetEnumerator();
        }

        /// <summary>Stores a column schema, making its internal name unique; list columns also go to the list's
        /// content types as the options say.</summary>
        private string AddElement(XElement schema, SPAddFieldOptions options)
        {
            string name = SPXml.Get(schema, "Name");
            string unique = name;
            for (int i = 0; owner.Elements("Field").Any(e => SPXml.Get(e, "Name") == unique); i++)
                unique = name + i;
            schema.SetAttributeValue("Name", unique);
            if (schema.Attribute("StaticName") == null)
                schema.SetAttributeValue("StaticName", unique);
            if (List != null)
                schema.SetAttributeValue("SourceID", List.ID.ToString("B"));
            if (schema.Parent != null)
                schema = new XElement(schema);
            owner.Add(schema);
            if (List != null && (options & SPAddFieldOptions.AddToNoContentType) == 0)
            {
                var types = List.Xml.Elements("ContentTypes").Elements("ContentType").ToList();
                if ((options & SPAddFieldOptions.AddToAllContentTypes) == 0)
                    types = types.Take(1).ToList();
                foreach (XElement type in types)
                    SPXml.Child(type, "FieldRefs").Add(new XElement("FieldRef",
                        new XAttribute("ID", SPXml.Get(schema, "ID")), new XAttribute("Name", unique)));
            }
            SPFarm.Local.Save();
            return unique;
        }

        /// <summary>SharePoint's internal name of a display name: characters other than letters, digits and "_"
        /// encoded as _xHHHH_, at most 32 characters.</summary>
        internal static string InternalNameOf(string displayName)
        {
            var name = new StringBuilder();
            foreach (char c in displayName ?? string.Empty)
            {
                if (char.IsLetterOrDigit(c) && c < 128 || c == '_')
                    name.Append(c);
                else
                    name.Append("_x").Append(((int)c).ToString("x4")).Append('_');
            }
            string result = name.ToString();
            return result.Length > 32 ? result.Substring(0, 32) : result;
        }
    }
}
