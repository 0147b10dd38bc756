<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Masters/Dojo.Master" Inherits="ElriFen.EnterpriseSolution.Main" %>
<asp:Content ContentPlaceHolderID="TitleContentPlaceHolder" runat="server"><asp:Literal ID="PageTitleLiteral" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="HeadContentPlaceHolder" runat="server">
  <script type="text/javascript" src="Scripts/PermissionManager.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainWorkspaceContentPlaceHoder" runat="server">
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <input type="hidden" id="SecurableSid" value="<%= GetSecurableSid() %>" />
    <input type="hidden" id="IsCVP4Existing" value="<%= IsCVP4Existing() %>" />
    <script type="text/javascript">window.permissionManagerResources = <%= Resource %>;</script>
    <div id="LicenseMessage" style="display:none;background:#ffd;border:1px solid #cc9;padding:4px"></div>
    <div id="Navigation">
      <a href="javascript:void(0)" onclick="pm.show('home')" data-text="Navigation_Home"></a> |
      <a href="javascript:void(0)" onclick="pm.show('manage')" data-text="Navigation_ManagePermission"></a> |
      <a href="javascript:void(0)" onclick="pm.show('search')" data-text="Navigation_SearchPermssion"></a> |
      <a href="javascript:void(0)" onclick="pm.show('cvp')" data-text="Navigation_CVP"></a> |
      <a href="javascript:void(0)" onclick="pm.show('pag')" data-text="Navigation_PeopleAndGroups"></a>
    </div>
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
      <div id="HomeSection"><div id="OperationLogGrid"></div></div>
      <div id="ScopeSection">
        <div id="ScopeTree" style="float:left;width:25%"></div>
        <div style="margin-left:27%">
          <div id="SearchSection"><span data-text="GrantDialog_AccountName_UserName"></span> <input type="text" id="SearchAccount" /> <input type="checkbox" id="SearchUniqueOnly" /><label for="SearchUniqueOnly" data-text="Search_OnlyShowUniquePermission"></label> <button type="button" onclick="pm.search()" data-text="Navigation_SearchPermssion"></button><div id="SearchGrid"></div></div>
          <div id="CVPSection"><a href="javascript:void(0)" id="CVPExport" onclick="pm.exportCVP()"></a> | <a href="javascript:void(0)" id="CVPImport" onclick="pm.importCVP()"></a><iframe id="CVPFrame" style="width:100%;height:500px;border:0"></iframe></div>
          <input type="text" id="ScopeFilter" onchange="pm.showGrid()" />
          <div id="ScopeGrid"></div>
        </div>
      </div>
      <div id="PeopleAndGroupsSection">
        <div id="PeopleAndGroupsTree" style="float:left;width:25%"></div>
        <div style="margin-left:27%"><input type="text" id="PeopleFilter" onchange="pm.showPeopleGrid()" /><div id="PeopleAndGroupsGrid"></div></div>
      </div>
  </form>
</asp:Content>
<asp:Content ContentPlaceHolderID="DialogContentPlaceHolder" runat="server">
  <div id="ImportPermissionDialog" style="display:none">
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
