<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionGrantControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="ViewPermissionControl" Src="ViewPermissionControl.ascx" %>
<%-- PermissionGrantControl in its plainest form: the controls its code uses, by their IDs; each panel holds the grants
     of its kind of rule (the view rule's, or the item and column rules' units). --%>
<asp:Panel id="OtherPermissionPanel" runat="server">
<asp:Label id="PermissionTitleLabel" runat="server" />
<asp:Table id="PermissionGrantsTable" runat="server" />
<asp:HyperLink id="AddLink" runat="server" />
<asp:CustomValidator id="PermissionGrantNumberValidator" runat="server" />
</asp:Panel>
<asp:Panel id="ViewPermissionPanel" runat="server">
<asp:Label id="ViewPermissionTitleLabel" runat="server" />
<pb:ViewPermissionControl id="ViewPermissionControl" runat="server" />
</asp:Panel>
<asp:HiddenField id="BasicDataField" runat="server" />
