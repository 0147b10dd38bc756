<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Masters/Dojo.Master" Inherits="ElriFen.EnterpriseSolution.Main" %>
<asp:Content ContentPlaceHolderID="TitleContentPlaceHolder" runat="server"><asp:Literal ID="PageTitleLiteral" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainWorkspaceContentPlaceHoder" runat="server">
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <input type="hidden" id="SecurableSid" value="<%= GetSecurableSid() %>" />
    <input type="hidden" id="IsCVP4Existing" value="<%= IsCVP4Existing() %>" />
    <script type="text/javascript">window.permissionManagerResources = <%= Resource %>;</script>
      <pm:ToolbarControl ID="ManagementToolbar" runat="server">
        <pm:ToolbarButtonControl ID="GrantPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="RemoveAccountPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="ClonePermissionButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl1" runat="server" />
        <pm:ToolbarButtonControl ID="CleanDeadAccountButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl2" runat="server" />
        <pm:ToolbarButtonControl ID="ViewPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="ExportPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="ImportPermissionButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl3" runat="server" />
        <pm:ToolbarButtonControl ID="ChangeInheritanceButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl4" runat="server" />
        <pm:ToolbarButtonControl ID="ViewGroupButton" runat="server" />
      </pm:ToolbarControl>
      <pm:ToolbarControl ID="SearchToolbar" runat="server">
        <pm:ToolbarButtonControl ID="SearchGrantPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="SearchRemoveAccountPermissionButton" runat="server" />
        <pm:ToolbarButtonControl ID="SearchClonePermissionButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl5" runat="server" />
        <pm:ToolbarButtonControl ID="ExportSearchResultExcelButton" runat="server" />
      </pm:ToolbarControl>
      <pm:ToolbarControl ID="SharePointGroupsToolbar" runat="server">
        <pm:ToolbarButtonControl ID="GrantSharePointGroupButton" runat="server" />
        <pm:ToolbarButtonControl ID="EditSharePointGroupButton" runat="server" />
        <pm:ToolbarButtonControl ID="DeleteSharePointGroupButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl6" runat="server" />
        <pm:ToolbarButtonControl ID="ExportSharePointGroupButton" runat="server" />
      </pm:ToolbarControl>
      <pm:ToolbarControl ID="AllUsersToolbar" runat="server">
        <pm:ToolbarButtonControl ID="RemoveUsersButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl7" runat="server" />
        <pm:ToolbarButtonControl ID="CheckMembershipButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl11" runat="server" />
        <pm:ToolbarButtonControl ID="ExportAllUsersButton" runat="server" />
      </pm:ToolbarControl>
      <pm:ToolbarControl ID="MemberShiperToolbar" runat="server">
        <pm:ToolbarButtonControl ID="AddUsersButton" runat="server" />
        <pm:ToolbarButtonControl ID="RemoveUserFromGroupButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl10" runat="server" />
        <pm:ToolbarButtonControl ID="CopyUsersToButton" runat="server" />
        <pm:ToolbarButtonControl ID="MoveUsersToButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl8" runat="server" />
        <pm:ToolbarButtonControl ID="ExportAllMembersButton" runat="server" />
      </pm:ToolbarControl>
      <pm:ToolbarControl ID="DomainGroupsToolbar" runat="server">
        <pm:ToolbarButtonControl ID="CheckDomainMembersButton" runat="server" />
        <pm:ToolbarButtonControl ID="DeleteDomainGroupButton" runat="server" />
        <pm:ToolbarSplitLineControl ID="ToolbarSplitLineControl9" runat="server" />
        <pm:ToolbarButtonControl ID="ExportAllDomainGroupsButton" runat="server" />
      </pm:ToolbarControl>
  </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="DialogContentPlaceHolder" runat="server">
  <div id="ImportPermissionDialog">
    <h3><asp:Literal ID="ScopeNameLiteral" runat="server" /></h3>
    <p><asp:Literal ID="ScopeDescriptionLiteral" runat="server" /></p>
    <h3><asp:Literal ID="LocationNameLiteral" runat="server" /></h3>
    <p><asp:Literal ID="LocationDescriptionLiteral" runat="server" /></p>
    <p><asp:Literal ID="UploadDescriptionLiteral" runat="server" /></p>
    <h3><asp:Literal ID="OperationNameLiteral" runat="server" /></h3>
    <p><asp:Literal ID="OperationDescriptionLiteral" runat="server" /></p>
    <p><asp:Literal ID="OperationReplaceDescriptionLiteral" runat="server" /></p>
    <p><asp:Literal ID="NoteDescriptionLiteral" runat="server" /></p>
  </div>
</asp:Content>
