// Stand-in for Microsoft.SharePoint.SPListTemplate, which no registry serves: a list template, SharePoint's own or
// a custom one (<ListTemplate Name Type BaseType Hidden Description/> under the Site element).
namespace Microsoft.SharePoint
{
    public partial class SPListTemplate
    {
        internal SPListTemplate(string name, SPListTemplateType type, SPBaseType baseType, bool hidden, bool custom)
        {
            Name = name;
            Type = type;
            BaseType = baseType;
            Hidden = hidden;
            IsCustomTemplate = custom;
        }

        public string Name { get; private set; }

        public SPListTemplateType Type { get; private set; }

        public SPBaseType BaseType { get; private set; }

        public bool Hidden { get; private set; }

        public bool IsCustomTemplate { get; private set; }
    }
}
