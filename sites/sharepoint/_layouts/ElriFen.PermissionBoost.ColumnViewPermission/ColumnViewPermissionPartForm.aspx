<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.ColumnViewPermissionPartForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PermissionPartControl" Src="PermissionPartControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%-- ColumnViewPermissionPartForm in its plainest form: the controls its code uses, by their IDs; the setting
     (Context.Items["AssociationData"], set by PermissionSettingPage.OnPreRender) goes back with each postback. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>ColumnViewPermissionPartForm</title></head>
<body>
<h1><%= pageTitle %></h1>
<h2><%= pageTitleInArea %></h2>
<p><%= pageDescription %></p>
<form id="form1" runat="server">
<pb:PermissionPartControl id="PermissionPartControl" runat="server" />
<asp:Button id="OKButtonTop" runat="server" OnClick="OKButton_Click" />
<asp:Button id="DeleteButtonTop" runat="server" OnClick="DeleteButton_Click" />
<asp:Button id="CancelButtonTop" runat="server" OnClick="CancelButton_Click" />
<asp:Button id="OKButton" runat="server" OnClick="OKButton_Click" />
<asp:Button id="DeleteButton" runat="server" OnClick="DeleteButton_Click" />
<asp:Button id="CancelButton" runat="server" OnClick="CancelButton_Click" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Context.Items["AssociationData"])) %>" />
</form>
</body>
</html>
