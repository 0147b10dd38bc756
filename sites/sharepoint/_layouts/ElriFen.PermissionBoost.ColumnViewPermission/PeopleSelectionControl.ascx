<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PeopleSelectionControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PeopleRecipientControl" Src="PeopleRecipientControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="UserFieldRecipientControl" Src="UserFieldRecipientControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="ListFieldRecipientRepeaterControl" Src="ListFieldRecipientRepeaterControl.ascx" %>
<%-- PeopleSelectionControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Panel id="SelectPeopleTypePanel" runat="server" />
<asp:Label id="SelectPeopleTypeLabel" runat="server" />
<asp:Label id="SelectAllLabel" runat="server" />
<asp:Label id="SelectFollowingLabel" runat="server" />
<input type="radio" id="SelectAllRadio" runat="server" />
<input type="radio" id="SelectFollowingRadio" runat="server" />
<asp:Panel id="PeopleRecipientPanel" runat="server" />
<asp:Label id="PeopleRecipientLabel" runat="server" />
<pb:PeopleRecipientControl id="PeopleRecipientControl" runat="server" />
<asp:Panel id="UserFieldRecipientPanel" runat="server" />
<asp:Label id="UserFieldRecipientLabel" runat="server" />
<pb:UserFieldRecipientControl id="UserFieldRecipientControl" runat="server" />
<asp:Panel id="ListFieldRecipientPanel" runat="server" />
<asp:Label id="ListFieldRecipientRepeaterLabel" runat="server" />
<pb:ListFieldRecipientRepeaterControl id="ListFieldRecipientRepeaterControl" runat="server" />
<asp:Panel id="AnonymousRecipientPanel" runat="server" />
<asp:Label id="AnonymousRecipientLabel" runat="server" />
<asp:CheckBox id="AllowAnonymousCheckBox" runat="server" />
