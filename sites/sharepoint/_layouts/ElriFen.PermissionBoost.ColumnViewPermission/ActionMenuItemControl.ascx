<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ActionMenuItemControl, ElriFen" %>
<%-- ActionMenuItemControl in its plainest form: the controls its code uses, by their IDs. --%>
<table id="MenuItemTable" runat="server"></table>
<td id="MenuItemImageCell" runat="server"></td>
<asp:Image id="MenuItemImage" runat="server" />
<asp:Label id="MenuItemLabel" runat="server" />
<asp:CheckBox id="MenuItemCheckBox" runat="server" />
