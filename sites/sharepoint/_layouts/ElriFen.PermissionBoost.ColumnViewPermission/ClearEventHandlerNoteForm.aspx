<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.ClearEventHandlerNoteForm, ElriFen" %>
<%-- ClearEventHandlerNoteForm in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>ClearEventHandlerNoteForm</title></head>
<body>
<h1><%= pageTitle %></h1>
<form id="form1" runat="server">
<asp:Literal id="PreLinkLiteral" runat="server" />
<asp:HyperLink id="ClearEventLink" runat="server" />
<asp:Literal id="PostLiteral" runat="server" />
</form>
</body>
</html>
