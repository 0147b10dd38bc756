<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionPartForm, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PermissionPartControl" Src="PermissionPartControl.ascx" %>
<%@ Register TagPrefix="efui" Namespace="ElriFen.Common.UI" Assembly="ElriFen" %>
<%-- PermissionPartForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>PermissionPartForm</title></head>
<body>
<form id="form1" runat="server">
<pb:PermissionPartControl id="PermissionPartControl" runat="server" />
<asp:Button id="OKButtonTop" runat="server" />
<asp:Button id="DeleteButtonTop" runat="server" />
<asp:Button id="CancelButtonTop" runat="server" />
<asp:Button id="OKButton" runat="server" />
<asp:Button id="DeleteButton" runat="server" />
<asp:Button id="CancelButton" runat="server" />
<efui:SiteNavigatorControl id="NavigatorControl" runat="server" />
</form>
</body>
</html>
