namespace ElriFen.EnterpriseSolution
{
    public partial class Main
    {
        protected global::System.Web.UI.WebControls.Literal PageTitleLiteral;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl ManagementToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl GrantPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl RemoveAccountPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ClonePermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl1;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl CleanDeadAccountButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl2;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ViewPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ImportPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl3;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ChangeInheritanceButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl4;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ViewGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl SearchToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl SearchGrantPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl SearchRemoveAccountPermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl SearchClonePermissionButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl5;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportSearchResultExcelButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl SharePointGroupsToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl GrantSharePointGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl EditSharePointGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl DeleteSharePointGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl6;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportSharePointGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl AllUsersToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl RemoveUsersButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl7;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl CheckMembershipButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl11;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportAllUsersButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl MemberShiperToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl AddUsersButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl RemoveUserFromGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl10;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl CopyUsersToButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl MoveUsersToButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl8;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportAllMembersButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarControl DomainGroupsToolbar;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl CheckDomainMembersButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl DeleteDomainGroupButton;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarSplitLineControl ToolbarSplitLineControl9;
        protected global::ElriFen.EnterpriseSolution.Controls.ToolbarButtonControl ExportAllDomainGroupsButton;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Literal ScopeNameLiteral;
        protected global::System.Web.UI.WebControls.Literal ScopeDescriptionLiteral;
        protected global::System.Web.UI.WebControls.Literal LocationNameLiteral;
        protected global::System.Web.UI.WebControls.Literal LocationDescriptionLiteral;
        protected global::System.Web.UI.WebControls.Literal UploadDescriptionLiteral;
        protected global::System.Web.UI.WebControls.Literal OperationNameLiteral;
        protected global::System.Web.UI.WebControls.Literal OperationDescriptionLiteral;
        protected global::System.Web.UI.WebControls.Literal OperationReplaceDescriptionLiteral;
        protected global::System.Web.UI.WebControls.Literal NoteDescriptionLiteral;
    }
}
