// Stand-in for Microsoft.SharePoint.SPField, which no registry serves: a column of a web or a list, over its schema
// element (<Field .../>) in the farm file, and the conversions between a column's stored text and its values.
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPField
    {
        private SPFieldCollection fields;

        /// <summary>A new column not added yet; SPFieldCollection.Add stores it.</summary>
        public SPField(SPFieldCollection fields, string fieldName)
            : this(fields, fieldName, fieldName)
        {
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            this.fields = fields;
            string name = SPFieldCollection.InternalNameOf(displayName);
            Xml = new XElement("Field",
                new XAttribute("ID", Guid.NewGuid().ToString("B")),
                new XAttribute("Type", typeName),
                new XAttribute("Name", name),
                new XAttribute("StaticName", name),
                new XAttribute("DisplayName", displayName));
        }

        internal SPField(SPFieldCollection fields, XElement xml)
        {
            this.fields = fields;
            Xml = xml;
        }

        internal XElement Xml { get; set; }

        internal static SPField Create(SPFieldCollection fields, XElement xml)
        {
            switch (SPXml.Get(xml, "Type", "Text"))
            {
                case "Text": return new SPFieldText(fields, xml);
                case "Note": return new SPFieldMultiLineText(fields, xml);
                case "Choice": return new SPFieldChoice(fields, xml);
                case "MultiChoice": return new SPFieldMultiChoice(fields, xml);
                case "Lookup":
                case "LookupMulti": return new SPFieldLookup(fields, xml);
                case "User":
                case "UserMulti": return new SPFieldUser(fields, xml);
                case "Number": return new SPFieldNumber(fields, xml);
                case "Currency": return new SPFieldCurrency(fields, xml);
                case "DateTime": return new SPFieldDateTime(fields, xml);
                case "Boolean": return new SPFieldBoolean(fields, xml);
                case "URL": return new SPFieldUrl(fields, xml);
                case "Calculated": return new SPFieldCalculated(fields, xml);
                case "Computed": return new SPFieldComputed(fields, xml);
                case "Attachments": return new SPFieldAttachments(fields, xml);
                case "Recurrence": return new SPFieldRecurrence(fields, xml);
                case "AllDayEvent": return new SPFieldAllDayEvent(fields, xml);
                case "File": return new SPFieldFile(fields, xml);
                case "ModStat": return new SPFieldModStat(fields, xml);
                case "CrossProjectLink": return new SPFieldCrossProjectLink(fields, xml);
                case "WorkflowStatus": return new SPFieldWorkflowStatus(fields, xml);
                case "PageSeparator": return new SPFieldPageSeparator(fields, xml);
                case "GridChoice": return new SPFieldRatingScale(fields, xml);
                case "MultiColumn": return new SPFieldMultiColumn(fields, xml);
                default: return CreateCustom(fields, xml);
            }
        }

        /// <summary>A column of a custom type: its class is named by the type's FieldTypeClass in the setup folder's
        /// TEMPLATE\XML\fldtypes*.xml (as SharePoint registers field types); a plain SPField when none is.</summary>
        private static SPField CreateCustom(SPFieldCollection fields, XElement xml)
        {
            string typeName = SPXml.Get(xml, "Type", "Text");
            string className = CustomFieldTypeProperty(typeName, "FieldTypeClass");
            System.Type type = className == null ? null : System.Type.GetType(className, false);
            if (type == null || !typeof(SPField).IsAssignableFrom(type))
                return new SPField(fields, xml);
            var field = (SPField)Activator.CreateInstance(type, fields, typeName, SPXml.Get(xml, "DisplayName", string.Empty));
            field.Xml = xml;
            return field;
        }

        /// <summary>A property (TypeName, ParentType, FieldTypeClass ...) of a custom field type registered in the setup
        /// folder's fldtypes*.xml; null when the type or the property is not there.</summary>
        internal static string CustomFieldTypeProperty(string typeName, string property)
        {
            foreach (var properties in CustomFieldTypes())
            {
                string name, value;
                if (properties.TryGetValue("TypeName", out name) && name == typeName)
                    return properties.TryGetValue(property, out value) ? value : null;
            }
            return null;
        }

        /// <summary>The properties of each custom field type in the setup folder's fldtypes*.xml.</summary>
        internal static System.Collections.Generic.IEnumerable<System.Collections.Generic.Dictionary<string, string>> CustomFieldTypes()
        {
            string folder = Microsoft.SharePoint.Utilities.SPUtility.GetGenericSetupPath(@"TEMPLATE\XML");
            if (!System.IO.Directory.Exists(folder))
                yield break;
            foreach (string file in System.IO.Directory.GetFiles(folder, "fldtypes*.xml"))
            {
                foreach (XElement fieldType in XDocument.Load(file).Root.Elements("FieldType"))
                    yield return fieldType.Elements("Field").GroupBy(f => SPXml.Get(f, "Name", string.Empty)).ToDictionary(g => g.Key, g => g.First().Value);
            }
        }

        internal SPFieldCollection Collection
        {
            get { return fields; }
            set { fields = value; }
        }

        public Guid Id
        {
            get { return SPXml.GetGuid(Xml, "ID"); }
        }

        public string InternalName
        {
            get { return SPXml.Get(Xml, "Name", string.Empty); }
        }

        public string StaticName
        {
            get { return SPXml.Get(Xml, "StaticName", InternalName); }
            set { Xml.SetAttributeValue("StaticName", value); }
        }

        public string Title
        {
            get { return SPXml.Get(Xml, "DisplayName", InternalName); }
            set { Xml.SetAttributeValue("DisplayName", value); }
        }

        public string Description
        {
            get { return SPXml.Get(Xml, "Description", string.Empty); }
            set { Xml.SetAttributeValue("Description", value); }
        }

        public string Group
        {
            get { return SPXml.Get(Xml, "Group", string.Empty); }
            set { Xml.SetAttributeValue("Group", value); }
        }

        public string TypeAsString
        {
            get { return SPXml.Get(Xml, "Type", "Text"); }
        }

        public SPFieldType Type
        {
            get
            {
                string type = TypeAsString;
                if (type == "LookupMulti") return SPFieldType.Lookup;
                if (type == "UserMulti") return SPFieldType.User;
                SPFieldType value;
                if (Enum.TryParse(type, out value))
                    return value;
                string parent = CustomFieldTypeProperty(type, "ParentType");
                return parent != null && Enum.TryParse(parent, out value) ? value : SPFieldType.Invalid;
            }
            set { Xml.SetAttributeValue("Type", value.ToString()); }
        }

        public string TypeDisplayName
        {
            get { return FieldTypeDefinition.TypeDisplayName; }
        }

        public SPFieldTypeDefinition FieldTypeDefinition
        {
            get { return new SPFieldTypeDefinition(TypeAsString, GetType()); }
        }

        public virtual Type FieldValueType
        {
            get { return typeof(string); }
        }

        public bool Hidden
        {
            get { return SPXml.GetBool(Xml, "Hidden"); }
            set { SPXml.SetBool(Xml, "Hidden", value); }
        }

        public bool ReadOnlyField
        {
            get { return SPXml.GetBool(Xml, "ReadOnly"); }
            set { SPXml.SetBool(Xml, "ReadOnly", value); }
        }

        // Set without Update, it stays on this object (a form's column for one request), as ShowInVersionHistory does.
        private bool? required;

        public bool Required
        {
            get { return required ?? SPXml.GetBool(Xml, "Required"); }
            set { required = value; }
        }

        public bool EnforceUniqueValues
        {
            get { return SPXml.GetBool(Xml, "EnforceUniqueValues"); }
            set { SPXml.SetBool(Xml, "EnforceUniqueValues", value); }
        }

        public bool Sealed
        {
            get { return SPXml.GetBool(Xml, "Sealed"); }
            set { SPXml.SetBool(Xml, "Sealed", value); }
        }

        public bool? ShowInDisplayForm
        {
            get { return NullableBool("ShowInDisplayForm"); }
            set { SetNullableBool("ShowInDisplayForm", value); }
        }

        public bool? ShowInEditForm
        {
            get { return NullableBool("ShowInEditForm"); }
            set { SetNullableBool("ShowInEditForm", value); }
        }

        public bool? ShowInNewForm
        {
            get { return NullableBool("ShowInNewForm"); }
            set { SetNullableBool("ShowInNewForm", value); }
        }

        public bool? ShowInListSettings
        {
            get { return NullableBool("ShowInListSettings"); }
            set { SetNullableBool("ShowInListSettings", value); }
        }

        // Set without Update, these stay on this object (the page's columns for one request); Update writes them.
        private bool? showInViewForms, showInVersionHistory;
        private bool showInViewFormsSet;

        public bool? ShowInViewForms
        {
            get { return showInViewFormsSet ? showInViewForms : NullableBool("ShowInViewForms"); }
            set { showInViewForms = value; showInViewFormsSet = true; }
        }

        public bool ShowInVersionHistory
        {
            get { return showInVersionHistory ?? SPXml.GetBool(Xml, "ShowInVersionHistory", true); }
            set { showInVersionHistory = value; }
        }

        /// <summary>Whether the edit form shows the column: not hidden, not read-only and not turned off for the form.</summary>
        public bool CanBeDisplayedInEditForm
        {
            get { return !Hidden && !ReadOnlyField && ShowInEditForm != false && Type != SPFieldType.Computed && Type != SPFieldType.Counter; }
        }

        public string AuthoringInfo
        {
            get { return SPXml.Get(Xml, "AuthoringInfo", string.Empty); }
        }

        public string RelatedField
        {
            get { return SPXml.Get(Xml, "RelatedField", string.Empty); }
            set { Xml.SetAttributeValue("RelatedField", value); }
        }

        public string DefaultValue
        {
            get { XElement value = Xml.Element("Default"); return value == null ? null : value.Value; }
            set
            {
                XElement element = Xml.Element("Default");
                if (value == null) { if (element != null) element.Remove(); }
                else SPXml.Child(Xml, "Default").Value = value;
            }
        }

        public string SchemaXml
        {
            get { return Xml.ToString(SaveOptions.DisableFormatting); }
            set
            {
                XElement schema = XElement.Parse(value);
                Xml.ReplaceAttributes(schema.Attributes());
                Xml.ReplaceNodes(schema.Nodes());
            }
        }

        public SPList ParentList
        {
            get { return fields == null ? null : fields.List; }
        }

        public bool PushChangesToLists { get; set; }

        /// <summary>An attribute of the column's schema.</summary>
        public string GetProperty(string propertyName)
        {
            return SPXml.Get(Xml, propertyName);
        }

        /// <summary>Called after the column has been added to a collection.</summary>
        public virtual void OnAdded(SPAddFieldOptions op)
        {
        }

        public object GetCustomProperty(string propertyName)
        {
            XElement property = Xml.Elements("Customization").Elements("ArrayOfProperty").Elements("Property")
                .FirstOrDefault(p => (string)p.Element("Name") == propertyName);
            return property == null ? null : (string)property.Element("Value");
        }

        /// <summary>The value object of a stored text (lookup, user, URL and multi-choice columns make value classes).</summary>
        public virtual object GetFieldValue(string value)
        {
            return ParseStored(value);
        }

        public virtual string GetFieldValueAsText(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public virtual string GetFieldValueForEdit(object value)
        {
            return GetFieldValueAsText(value);
        }

        public virtual string GetFieldValueAsHtml(object value)
        {
            return HttpUtility.HtmlEncode(GetFieldValueAsText(value));
        }

        /// <summary>Turns the stored text of the column into the value the item's indexer gives.</summary>
        internal virtual object ParseStored(string stored)
        {
            return stored;
        }

        /// <summary>Turns a value set on an item into the column's stored text (null for no value).</summary>
        internal virtual string ToStored(object value)
        {
            if (value == null)
                return null;
            string stored = null;
            FormatPrincipal(value, ref stored);
            if (stored != null)
                return stored;
            if (value is DateTime)
                return SPFieldDateTime.FormatStored((DateTime)value);
            if (value is bool)
                return (bool)value ? "1" : "0";
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>Stored text of a principal (an SPUser or SPGroup) set as a value: "id;#name". Written by the security area.</summary>
        partial void FormatPrincipal(object value, ref string stored);

        public virtual void Update()
        {
            Update(false);
        }

        /// <summary>Writes values the column keeps outside its schema element (choices) into it.</summary>
        internal virtual void WriteSchema()
        {
        }

        public void Update(bool pushChangesToLists)
        {
            if (showInViewFormsSet)
                SetNullableBool("ShowInViewForms", showInViewForms);
            if (showInVersionHistory.HasValue)
                SPXml.SetBool(Xml, "ShowInVersionHistory", showInVersionHistory.Value);
            if (required.HasValue)
                SPXml.SetBool(Xml, "Required", required.Value);
            WriteSchema();
            if (pushChangesToLists && ParentList == null && fields != null && fields.Web != null)
            {
                foreach (XElement copy in fields.Web.Site.Xml.Descendants("List").Elements("Fields").Elements("Field")
                    .Where(f => SPXml.GetGuid(f, "ID") == Id && f != Xml).ToList())
                {
                    copy.ReplaceAttributes(Xml.Attributes());
                    copy.ReplaceNodes(Xml.Nodes());
                }
            }
            SPFarm.Local.Save();
        }

        /// <summary>
        /// Removes the schema element and saves with no check at all; SharePoint refuses to delete
        /// a column that cannot be deleted, such as a sealed one, and throws instead.
        /// </summary>
        public void Delete()
        {
            Xml.Remove();
            SPFarm.Local.Save();
        }

        public override string ToString()
        {
            return Title;
        }

        private bool? NullableBool(string name)
        {
            return Xml.Attribute(name) == null ? (bool?)null : SPXml.GetBool(Xml, name);
        }

        private void SetNullableBool(string name, bool? value)
        {
            if (value == null)
                Xml.SetAttributeValue(name, null);
            else
                SPXml.SetBool(Xml, name, value.Value);
        }
    }
}
