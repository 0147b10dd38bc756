// Stand-in for Microsoft.SharePoint.SPFieldModStat, which no registry serves: the approval status column.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldModStat : SPField
    {
        public SPFieldModStat(SPFieldCollection fields, string fieldName) : base(fields, "ModStat", fieldName) { }

        public SPFieldModStat(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldModStat(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override string GetFieldValueAsText(object value)
        {
            int status;
            if (value == null || !int.TryParse(value.ToString(), out status))
                return string.Empty;
            return ((SPModerationStatusType)status).ToString();
        }
    }
}
