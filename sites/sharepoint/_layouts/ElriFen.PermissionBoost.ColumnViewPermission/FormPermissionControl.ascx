<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.FormPermissionControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="GroupedPickerControl" Src="GroupedPickerControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="DoubleGroupedPickerControl" Src="DoubleGroupedPickerControl.ascx" %>
<%-- FormPermissionControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:CustomValidator id="FormPermissionValidator" runat="server" />
<asp:Label id="DisplayFormTitleLabel" runat="server" />
<asp:Label id="DisplayFormColumnsLabel" runat="server" />
<asp:Label id="DisplayFormWarningLabel" runat="server" />
<pb:GroupedPickerControl id="DisplayFormGroupPicker" runat="server" />
<asp:Label id="NewFormTitleLabel" runat="server" />
<asp:Label id="NewFormColumnsLabel" runat="server" />
<pb:GroupedPickerControl id="NewFormGroupPicker" runat="server" />
<asp:Label id="EditFormTitleLabel" runat="server" />
<asp:Label id="EditFormColumnsLabel" runat="server" />
<pb:DoubleGroupedPickerControl id="EditFormDoubleGroupPicker" runat="server" />
