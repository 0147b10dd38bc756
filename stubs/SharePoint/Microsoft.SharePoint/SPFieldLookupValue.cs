// Stand-in for Microsoft.SharePoint.SPFieldLookupValue, which no registry serves: one "id;#value" lookup value.
using System.Globalization;

namespace Microsoft.SharePoint
{
    public partial class SPFieldLookupValue
    {
        public SPFieldLookupValue()
        {
        }

        public SPFieldLookupValue(int lookupId, string lookupValue)
        {
            LookupId = lookupId;
            LookupValue = lookupValue;
        }

        /// <summary>Parses "id;#value" (a bare id or a bare value is taken as such).</summary>
        public SPFieldLookupValue(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                return;
            int separator = fieldValue.IndexOf(";#");
            int id;
            if (separator < 0)
            {
                if (int.TryParse(fieldValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    LookupId = id;
                else
                    LookupValue = fieldValue;
                return;
            }
            int.TryParse(fieldValue.Substring(0, separator), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            LookupId = id;
            LookupValue = fieldValue.Substring(separator + 2).Replace(";;", ";");
        }

        public int LookupId { get; protected set; }

        public string LookupValue { get; protected set; }

        public override string ToString()
        {
            return LookupId.ToString(CultureInfo.InvariantCulture) + ";#" + (LookupValue ?? string.Empty).Replace(";", ";;");
        }
    }
}
