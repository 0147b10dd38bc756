// Stand-in for Microsoft.SharePoint.SPFieldTypeDefinition, which no registry serves: a column type's name, display
// name (a custom type's from its fldtypes*.xml) and class.
using System;

namespace Microsoft.SharePoint
{
    public partial class SPFieldTypeDefinition
    {
        private readonly Type fieldClass;

        internal SPFieldTypeDefinition(string typeName, Type fieldClass)
        {
            TypeName = typeName;
            this.fieldClass = fieldClass;
        }

        public string TypeName { get; private set; }

        /// <summary>
        /// The names here are fixed English text. SharePoint takes them from its field type
        /// definitions, in the site's language.
        /// </summary>
        public string TypeDisplayName
        {
            get
            {
                switch (TypeName)
                {
                    case "Text": return "Single line of text";
                    case "Note": return "Multiple lines of text";
                    case "Choice": return "Choice";
                    case "MultiChoice": return "Choice";
                    case "Number": return "Number";
                    case "Currency": return "Currency";
                    case "DateTime": return "Date and Time";
                    case "Lookup": case "LookupMulti": return "Lookup";
                    case "Boolean": return "Yes/No";
                    case "User": case "UserMulti": return "Person or Group";
                    case "URL": return "Hyperlink or Picture";
                    case "Calculated": return "Calculated";
                    default: return SPField.CustomFieldTypeProperty(TypeName, "TypeDisplayName") ?? TypeName;
                }
            }
        }

        /// <summary>The assembly-qualified name of the column's class.</summary>
        public string FieldTypeClass
        {
            get { return fieldClass.AssemblyQualifiedName; }
        }
    }
}
