<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ViewPermissionControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="ActionMenuControl" Src="ActionMenuControl.ascx" %>
<%-- ViewPermissionControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Label id="ViewPermissionLabel" runat="server" />
<asp:Table id="ViewPermissionTable" runat="server" />
<asp:TableHeaderCell id="ViewNameHeaderCell" runat="server" />
<asp:TableHeaderCell id="AccessHeaderCell" runat="server" />
<asp:TableHeaderCell id="ActionMenuHeaderCell" runat="server" />
<asp:TableHeaderCell id="EditDataSheetViewHeaderCell" runat="server" />
<pb:ActionMenuControl id="ActionContextMenu" runat="server" />
