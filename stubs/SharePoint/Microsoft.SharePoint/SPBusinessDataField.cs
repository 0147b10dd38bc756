// Stand-in for Microsoft.SharePoint.SPBusinessDataField, which no registry serves: an external data column (type
// BusinessData, declared in the setup folder's TEMPLATE/XML/fldtypes_businessdata.xml), whose values come from a row of
// an external content type (see Microsoft.SharePoint.BusinessData.SharedService/BdcService.cs).
// Its settings are attributes of the field's element: EntityNamespace, EntityName, SystemInstance, BdcField (the entity
// field it shows), Profile, RelatedField (the column keeping the row's identity) and SecondaryFieldBdcNames (the entity
// fields shown in further columns, separated by ";").
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPBusinessDataField : SPField
    {
        public SPBusinessDataField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
        }

        public string EntityNamespace
        {
            get { return (string)this.Xml.Attribute("EntityNamespace") ?? string.Empty; }
        }

        public string EntityName
        {
            get { return (string)this.Xml.Attribute("EntityName") ?? string.Empty; }
        }

        /// <summary>The entity field the column shows.</summary>
        public string BdcFieldName
        {
            get { return (string)this.Xml.Attribute("BdcField") ?? string.Empty; }
        }

        /// <summary>The page that shows a row of the entity.</summary>
        public string Profile
        {
            get { return (string)this.Xml.Attribute("Profile") ?? string.Empty; }
        }

        /// <summary>The entity fields shown in the column's secondary columns.</summary>
        public string[] GetSecondaryFieldsNames()
        {
            return ((string)this.Xml.Attribute("SecondaryFieldBdcNames") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
