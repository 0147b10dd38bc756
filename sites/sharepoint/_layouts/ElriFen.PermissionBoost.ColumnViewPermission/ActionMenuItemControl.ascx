<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ActionMenuItemControl, ElriFen" %>
<%-- ActionMenuItemControl in its plainest form: the controls its code uses, by their IDs, as one row of the menu. --%>
<table id="MenuItemTable" runat="server">
<tr runat="server"><td id="MenuItemImageCell" runat="server"><asp:Image id="MenuItemImage" runat="server" /></td>
<td runat="server"><asp:CheckBox id="MenuItemCheckBox" runat="server" /><asp:Label id="MenuItemLabel" runat="server" /></td></tr>
</table>
