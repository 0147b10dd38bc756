// Stand-in for Microsoft.SharePoint.SPFieldTypeDefinitionCollection, which no registry serves: the column types
// (SPWeb.FieldTypeDefinitionCollection).
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldTypeDefinitionCollection
    {
        private readonly SPWeb web;

        internal SPFieldTypeDefinitionCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPFieldTypeDefinition this[string typeName]
        {
            get
            {
                SPField sample = SPField.Create(null, new XElement("Field", new XAttribute("Type", typeName)));
                return new SPFieldTypeDefinition(typeName, sample.GetType());
            }
        }
    }
}
