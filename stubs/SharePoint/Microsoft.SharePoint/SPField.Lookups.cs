// Stand-in for Microsoft.SharePoint.SPField (lookups' part): SharePoint's non-public access to the attributes of a
// column's schema (<Field ...>), which the products' FieldUtility calls by reflection; the caller's Update saves it.
namespace Microsoft.SharePoint
{
    public partial class SPField
    {
        internal string GetFieldAttributeValue(string attrName)
        {
            return (string)Xml.Attribute(attrName);
        }

        internal void SetFieldAttributeValue(string attrName, string attrValue)
        {
            Xml.SetAttributeValue(attrName, attrValue);
        }

        internal void RemoveFieldAttributeValue(string attrName)
        {
            Xml.SetAttributeValue(attrName, null);
        }
    }
}
