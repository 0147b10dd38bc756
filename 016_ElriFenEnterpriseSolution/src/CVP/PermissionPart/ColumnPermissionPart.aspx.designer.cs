namespace ElriFen.EnterpriseSolution.CVP.PermissionPart
{
    public partial class ColumnPermissionPart
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
    }
}
