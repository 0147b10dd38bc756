// Stand-in for SharePoint's DateTimeControl: the member part 009 (Calendar Rollup) sets on its event pages' pickers.
// A display hint (show the time of day only); the control keeps its date box.
namespace Microsoft.SharePoint.WebControls
{
    public partial class DateTimeControl
    {
        public bool TimeOnly { get; set; }
    }
}
