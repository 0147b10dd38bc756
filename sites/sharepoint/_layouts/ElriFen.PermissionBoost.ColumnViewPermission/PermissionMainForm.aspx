<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionMainForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PermissionMainControl" Src="PermissionMainControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- PermissionMainForm in its plainest form: the controls its code uses, by their IDs, and SharePoint's
     client library (its dialogs open the export and import pages), which application.master includes; the
     association's parameters (posted by SharePoint's AddWrkfl.aspx) and the setting go back with each postback. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>PermissionMainForm</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<h1><%= pageTitle %></h1>
<p><%= pageDescription %></p>
<form id="form1" runat="server">
<asp:Label id="PageTitleInAreaLabel" runat="server" />
<asp:Label id="OKButtonTopLabel" runat="server" />
<asp:Button id="OKButtonTop" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButtonTop" runat="server" OnClick="CancelButton_Click" />
<asp:Label id="OKButtonLabel" runat="server" />
<asp:Button id="OKButton" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButton" runat="server" OnClick="CancelButton_Click" />
<pb:PermissionMainControl id="PermissionMainControl" runat="server" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
<asp:Panel id="DisplayContentPanel" runat="server" />
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(CollectAssociationData()) %>" />
<% foreach (string name in new string[] { "WorkflowDefinition", "WorkflowName", "GuidAssoc", "UpdateLists", "TaskList", "HistoryList", "AutoStartCreate", "AutoStartChange", "AllowManual" }) { if (Request.Form[name] != null) { %>
<input type="hidden" name="<%= name %>" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form[name]) %>" />
<% } } %>
</form>
</body>
</html>
