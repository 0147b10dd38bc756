<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.HideActionMenuControl, ElriFen" %>
<%-- HideActionMenuControl in its plainest form: the controls its code uses, by their IDs. --%>
<table id="HideMenuTable" runat="server"></table>
<asp:Table id="DisplayStateTable" runat="server" />
<img id="MenuImage" runat="server" />
<input type="hidden" id="ValueField" runat="server" />
<asp:TableCell id="AllVisibleCell" runat="server" />
