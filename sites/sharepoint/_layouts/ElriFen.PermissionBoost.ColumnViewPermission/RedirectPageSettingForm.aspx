<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.RedirectPageSettingForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="RedirectPageSettingControl" Src="RedirectPageSettingControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%-- RedirectPageSettingForm in its plainest form: the controls its code uses, by their IDs; the setting
     (Context.Items["AssociationData"], set by PermissionSettingPage.OnPreRender) goes back with each postback. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>RedirectPageSettingForm</title></head>
<body>
<h1><%= pageTitle %></h1>
<h2><%= pageTitleInArea %></h2>
<p><%= pageDescription %></p>
<form id="form1" runat="server">
<asp:Button id="OKButtonTop" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButtonTop" runat="server" OnClick="CancelButton_Click" />
<asp:Button id="OKButton" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButton" runat="server" OnClick="CancelButton_Click" />
<asp:Label id="RedirectPageSettingTitleLabel" runat="server" />
<asp:Label id="RedirectPageSettingDescriptionLabel" runat="server" />
<pb:RedirectPageSettingControl id="RedirectPageSettingControl" runat="server" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Context.Items["AssociationData"])) %>" />
</form>
</body>
</html>
