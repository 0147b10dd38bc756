<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionBatchForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PermissionBatchControl" Src="PermissionBatchControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%-- PermissionBatchForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>PermissionBatchForm</title></head>
<body>
<h1><%= pageTitle %></h1>
<p><%= pageDescription %></p>
<form id="form1" runat="server">
<asp:Label id="PageTitleInAreaLabel" runat="server" />
<asp:Label id="InheritPermissionTitleLabel" runat="server" />
<asp:Label id="InheritPermissionDescriptionLabel" runat="server" />
<asp:Label id="InheritActionWarningLabel" runat="server" />
<asp:Label id="LicenseTitleLabel" runat="server" />
<asp:Label id="LicenseDescriptionLabel" runat="server" />
<asp:Label id="SetPermissionTitleLable" runat="server" />
<asp:Label id="SetPermissionDescriptionLable" runat="server" />
<asp:Label id="SetActionWarningLabel" runat="server" />
<asp:Button id="InheritPermissionButton" runat="server" OnClick="InheritPermissionButton_Click" />
<asp:Button id="CancelButton" runat="server" OnClick="CancelButton_Click" />
<asp:HyperLink id="LicenseLink" runat="server" />
<asp:Label id="WarningLabel" runat="server" />
<pb:PermissionBatchControl id="PermissionBatchControl" runat="server" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
</form>
</body>
</html>
