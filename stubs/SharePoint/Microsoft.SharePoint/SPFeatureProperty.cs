// Stand-in for Microsoft.SharePoint.SPFeatureProperty, which no registry serves: a Key/Value property of a
// feature or feature definition.
namespace Microsoft.SharePoint
{
    public partial class SPFeatureProperty
    {
        public SPFeatureProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
