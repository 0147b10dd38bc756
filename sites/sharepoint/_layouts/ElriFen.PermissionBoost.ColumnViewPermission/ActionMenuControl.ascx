<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ActionMenuControl, ElriFen" %>
<%-- ActionMenuControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Table id="ActionMenuItemsTable" runat="server" />
