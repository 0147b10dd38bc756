// Stand-in for Microsoft.SharePoint.WebControls.IRibbonCommand, which no registry serves:
// a ribbon command's id and the client statements that enable and handle it.
namespace Microsoft.SharePoint.WebControls
{
    public interface IRibbonCommand
    {
        string Id { get; }
        string EnabledStatement { get; }
        string HandlerStatement { get; }
    }
}
