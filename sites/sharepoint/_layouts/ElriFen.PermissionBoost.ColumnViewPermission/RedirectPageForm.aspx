<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.RedirectPageForm, ElriFen" %>
<%-- RedirectPageForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>RedirectPageForm</title></head>
<body>
<h1><%= pageTitle %></h1>
<h2><%= pageTitleInArea %></h2>
<form id="form1" runat="server">
<asp:Label id="ViewPermissionLabel" runat="server" />
<asp:HyperLink id="NextAvailableViewLink" runat="server" />
<asp:HyperLink id="BackToSiteLink" runat="server" />
</form>
</body>
</html>
