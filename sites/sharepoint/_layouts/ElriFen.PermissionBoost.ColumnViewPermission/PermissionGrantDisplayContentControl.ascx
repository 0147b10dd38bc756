<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionGrantDisplayContentControl, ElriFen" %>
<%-- PermissionGrantDisplayContentControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Table id="ItemPermissionTable" runat="server" />
<asp:Table id="ColumnPermissionTable" runat="server" />
<asp:Table id="ViewPermissionTable" runat="server" />
