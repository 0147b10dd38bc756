<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionBatchControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PeopleSelectionControl" Src="PeopleSelectionControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="PermissionGrantControl" Src="PermissionGrantControl.ascx" %>
<%-- PermissionBatchControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Label id="SetTypeLabel" runat="server" />
<asp:RadioButtonList id="SetTypeList" runat="server" />
<asp:Label id="PeopleControlLabel" runat="server" />
<pb:PeopleSelectionControl id="IncludePeopleSelectionControl" runat="server" />
<asp:Label id="RoleLabel" runat="server" />
<pb:PermissionGrantControl id="PermissionGrantControl" runat="server" />
<asp:Button id="ApplyButton" runat="server" OnClick="ApplyButton_Click" />
