// Stand-in for Microsoft.SharePoint.SPFieldUrlValue, which no registry serves: a hyperlink column's value
// ("url, description").
namespace Microsoft.SharePoint
{
    public partial class SPFieldUrlValue
    {
        public SPFieldUrlValue()
        {
        }

        public SPFieldUrlValue(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                return;
            int separator = -1;
            for (int i = 0; i + 1 < fieldValue.Length && separator < 0; i++)
            {
                if (fieldValue[i] == ',' && fieldValue[i + 1] == ',')
                    i++;
                else if (fieldValue[i] == ',' && fieldValue[i + 1] == ' ')
                    separator = i;
            }
            if (separator < 0)
            {
                Url = fieldValue;
                Description = fieldValue;
                return;
            }
            Url = fieldValue.Substring(0, separator).Replace(",,", ",");
            Description = fieldValue.Substring(separator + 2);
        }

        public string Url { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return (Url ?? string.Empty).Replace(",", ",,") + ", " + (Description ?? string.Empty);
        }
    }
}
