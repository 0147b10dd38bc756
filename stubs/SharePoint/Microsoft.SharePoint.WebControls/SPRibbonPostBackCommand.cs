// Stand-in for Microsoft.SharePoint.WebControls.SPRibbonPostBackCommand, which no registry serves: reads the event
// argument that a ribbon command posts back to the page. The argument is a JSON object naming the command in its "Id"
// member ({"Id":"Save"}), or the command's id alone.
using System.Text.RegularExpressions;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbonPostBackCommand
    {
        public static SPRibbonPostBackEvent DeserializePostBackEvent(string eventArgument)
        {
            string argument = (eventArgument ?? string.Empty).Trim();
            if (!argument.StartsWith("{"))
                return new SPRibbonPostBackEvent(argument);
            Match id = Regex.Match(argument, "\"Id\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            return new SPRibbonPostBackEvent(id.Success ? Regex.Unescape(id.Groups[1].Value) : string.Empty);
        }
    }
}
