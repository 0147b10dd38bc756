<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.HideActionMenuControl, ElriFen" %>
<%-- HideActionMenuControl in its plainest form: the controls its code uses, by their IDs; a click on the table opens the
     hide-action menu, and the state table in it shows what is hidden. --%>
<table id="HideMenuTable" runat="server" style="cursor:pointer;border:1px solid #c0c0c0">
<tr runat="server"><td runat="server"><asp:Table id="DisplayStateTable" runat="server" /></td>
<td runat="server" valign="top"><img id="MenuImage" runat="server" src="/_layouts/images/blank.gif" alt="&#9660;" /></td></tr>
</table>
<input type="hidden" id="ValueField" runat="server" />
<asp:TableCell id="AllVisibleCell" runat="server" />
