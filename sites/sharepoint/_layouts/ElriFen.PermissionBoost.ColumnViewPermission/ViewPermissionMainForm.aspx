<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.ViewPermissionMainForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PermissionMainControl" Src="PermissionMainControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- ViewPermissionMainForm in its plainest form: the controls its code uses, by their IDs, and SharePoint's
     client library (its dialogs open the export and import pages), which application.master includes; the setting
     (Context.Items["AssociationData"], set by PermissionSettingPage.OnPreRender) goes back with each postback. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>ViewPermissionMainForm</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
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
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Context.Items["AssociationData"])) %>" />
</form>
</body>
</html>
