<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.RedirectPageSettingForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="RedirectPageSettingControl" Src="RedirectPageSettingControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%-- RedirectPageSettingForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>RedirectPageSettingForm</title></head>
<body>
<form id="form1" runat="server">
<asp:Button id="OKButtonTop" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButtonTop" runat="server" OnClick="CancelButton_Click" />
<asp:Button id="OKButton" runat="server" OnClick="OKButton_Click" />
<asp:Button id="CancelButton" runat="server" OnClick="CancelButton_Click" />
<asp:Label id="RedirectPageSettingTitleLabel" runat="server" />
<asp:Label id="RedirectPageSettingDescriptionLabel" runat="server" />
<pb:RedirectPageSettingControl id="RedirectPageSettingControl" runat="server" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
</form>
</body>
</html>
