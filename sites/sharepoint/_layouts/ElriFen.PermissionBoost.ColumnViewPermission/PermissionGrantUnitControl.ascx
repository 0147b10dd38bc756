<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionGrantUnitControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="ConditionControl" Src="ConditionControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="ItemPermissionControl" Src="ItemPermissionControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="FormPermissionControl" Src="FormPermissionControl.ascx" %>
<%-- PermissionGrantUnitControl in its plainest form: the controls its code uses, by their IDs; the
     condition panel, shown while its check box is ticked, holds the condition. --%>
<asp:Label id="ConditionTitleLabel" runat="server" />
<asp:CheckBox id="EnableConditionCheckBox" runat="server" />
<asp:Panel id="ConditionControlPanel" runat="server">
<pb:ConditionControl id="ConditionControl" runat="server" />
</asp:Panel>
<pb:ItemPermissionControl id="ItemPermissionControl" runat="server" />
<pb:FormPermissionControl id="FormPermissionControl" runat="server" />
<asp:HiddenField id="HideThisField" runat="server" />
