// Stand-in for Microsoft.SharePoint.WebControls.SPRibbonCommand, which no registry serves.
namespace Microsoft.SharePoint.WebControls
{
    public partial class SPRibbonCommand : IRibbonCommand
    {
        public SPRibbonCommand(string id)
            : this(id, null, "true")
        {
        }

        public SPRibbonCommand(string id, string handlerStatement)
            : this(id, handlerStatement, "true")
        {
        }

        public SPRibbonCommand(string id, string handlerStatement, string enabledStatement)
        {
            Id = id;
            HandlerStatement = handlerStatement;
            EnabledStatement = enabledStatement;
        }

        public string Id { get; set; }
        public string EnabledStatement { get; set; }
        public string HandlerStatement { get; set; }
    }
}
