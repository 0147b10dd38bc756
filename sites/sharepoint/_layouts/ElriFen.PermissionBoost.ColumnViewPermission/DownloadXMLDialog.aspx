<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.DownloadXMLDialog, ElriFen" %>
<%-- DownloadXMLDialog in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>DownloadXMLDialog</title></head>
<body>
<h1><%= pageTitle %></h1>
<form id="form1" runat="server">
<asp:TextBox id="XMLContentTextBox" runat="server" />
<asp:Button id="DownloadBtn" runat="server" />
<input type="button" id="CancelBtn" runat="server" />
</form>
</body>
</html>
