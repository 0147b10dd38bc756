<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionPartControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PeopleSelectionControl" Src="PeopleSelectionControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="PermissionGrantControl" Src="PermissionGrantControl.ascx" %>
<%-- PermissionPartControl in its plainest form: the controls its code uses, by their IDs; the
     table of people to exclude, shown while its check box is ticked, holds their choice. --%>
<asp:Label id="PartNameTitleLabel" runat="server" />
<asp:Label id="PartNameDescriptionLabel" runat="server" />
<asp:Label id="PartNameTipLabel" runat="server" />
<asp:TextBox id="PartNameTextBox" runat="server" />
<asp:CustomValidator id="PartNameValidator" runat="server" />
<asp:Label id="IncludePeopleTitleLabel" runat="server" />
<asp:Label id="IncludePeopleDescriptionLabel" runat="server" />
<pb:PeopleSelectionControl id="IncludePeopleSelectionControl" runat="server" />
<asp:Panel id="ExcludePeopleTitlePanel" runat="server" />
<asp:Panel id="ExcludePeoplePanel" runat="server" />
<asp:Label id="ExcludePeopleTitleLabel" runat="server" />
<asp:Label id="ExcludePeopleDescriptionLabel" runat="server" />
<asp:CheckBox id="CheckExcludePeopleCheckBox" runat="server" />
<table id="ExcludePeopleTable" runat="server"><tr runat="server"><td runat="server">
<asp:Label id="SelectExcludePeopleLabel" runat="server" />
<pb:PeopleSelectionControl id="ExcludePeopleSelectionControl" runat="server" />
</td></tr></table>
<asp:Label id="PermissionSettingTitleLabel" runat="server" />
<asp:Label id="PermissionSettingDescriptionLabel" runat="server" />
<pb:PermissionGrantControl id="PermissionGrantControl" runat="server" />
