<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ItemPermissionControl, ElriFen" %>
<%-- ItemPermissionControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:CustomValidator id="ItemPermissionValidator" runat="server" />
<asp:Label id="ItemRoleTitleLabel" runat="server" />
<asp:CheckBoxList id="ItemRoleList" runat="server" />
