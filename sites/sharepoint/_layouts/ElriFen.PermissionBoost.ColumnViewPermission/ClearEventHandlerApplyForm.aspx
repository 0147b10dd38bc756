<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.ClearEventHandlerApplyForm, ElriFen" %>
<%-- ClearEventHandlerApplyForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>ClearEventHandlerApplyForm</title></head>
<body>
<form id="form1" runat="server">
<asp:Literal id="PageTitle" runat="server" />
</form>
</body>
</html>
