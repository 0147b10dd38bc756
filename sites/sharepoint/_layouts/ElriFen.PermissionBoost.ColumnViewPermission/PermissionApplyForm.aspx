<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionApplyForm, ElriFen" %>
<%-- PermissionApplyForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>PermissionApplyForm</title></head>
<body>
<form id="form1" runat="server">

</form>
</body>
</html>
