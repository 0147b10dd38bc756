<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.ListTransfer.Layouts.SettingPages, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFenWeb" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- List Transfer's settings of a site (linked from Site Settings): the default options of copy and move, and the
     event log. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= PageTitle %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <SharePoint:EncodedLiteral ID="EncodedLiteralTitleArea" runat="server" />
  <ElriFen:SiteNavigatorControl ID="NavigatorTitleV3" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderTitleBreadcrumb" runat="server">
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <ElriFen:SiteNavigatorControlV3 ID="NavigatorControlV3" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderLeftNavBar" runat="server">
  <ElriFen:SiteNavigatorControl ID="SiteNavigatorControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFenWeb:ClientObjectRegister ID="ClientScriptRegister" runat="server" />
  <License:LicenseControl ID="LicenseStatusControl" runat="server" />
  <div id="ProductExtendsMsgControl" runat="server"></div>
  <table class="ms-propertysheet" width="100%">
    <%-- The code-behind hides the global-settings and enabled-actions sections; their inputs are hidden with them. --%>
    <SharePoint:InputFormSection ID="GlobalSettingsSection" runat="server" />
    <asp:PlaceHolder runat="server" Visible="false">
    <tr><td></td><td><asp:CheckBox ID="OverwriteGlobalSettingsCheckBox" runat="server" /></td></tr>
    </asp:PlaceHolder>
    <SharePoint:InputFormSection ID="EnabledActionsSection" runat="server" />
    <asp:PlaceHolder runat="server" Visible="false">
    <tr><td></td><td><asp:CheckBox ID="EnableActionCopyCheckBox" runat="server" /><br /><asp:CheckBox ID="EnableActionMoveCheckBox" runat="server" /><br /><asp:CheckBox ID="EnableActionDuplicateCheckBox" runat="server" /><br /><asp:CheckBox ID="EnableActionClipboardCheckBox" runat="server" /></td></tr>
    </asp:PlaceHolder>
    <SharePoint:InputFormSection ID="DefaultOptionsSection" runat="server" />
    <tr><td></td><td><asp:Label ID="CopyOptionsLabel" runat="server" /><br /><asp:CheckBox ID="CopyPermissionCheckBox" runat="server" /><br /><asp:CheckBox ID="CopyVersionHistoryCheckBox" runat="server" /><br /><asp:CheckBox ID="CopyAttachmentsCheckBox" runat="server" /><br /><asp:CheckBox ID="CopyAuthorsAndTimestampsCheckBox" runat="server" /></td></tr>
    <tr><td></td><td><asp:Label ID="MoveOptionsLabel" runat="server" /><br /><asp:CheckBox ID="MovePermissionCheckBox" runat="server" /><br /><asp:CheckBox ID="MoveVersionHistoryCheckBox" runat="server" /><br /><asp:CheckBox ID="MoveAttachmentsCheckBox" runat="server" /><br /><asp:CheckBox ID="MoveAuthorsAndTimestampsCheckBox" runat="server" /></td></tr>
    <SharePoint:InputFormSection ID="LogSection" runat="server" />
    <tr><td></td><td><asp:CheckBox ID="EnableLogCheckBox" runat="server" /></td></tr>
  </table>
  <asp:Button ID="OkButton" runat="server" OnClick="OkButton_Click" />
  <asp:Button ID="CancelButton" runat="server" OnClick="CancelButton_Click" />
</asp:Content>
