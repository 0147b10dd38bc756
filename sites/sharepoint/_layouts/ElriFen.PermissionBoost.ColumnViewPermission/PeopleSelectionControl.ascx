<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PeopleSelectionControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="PeopleRecipientControl" Src="PeopleRecipientControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="UserFieldRecipientControl" Src="UserFieldRecipientControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="ListFieldRecipientRepeaterControl" Src="ListFieldRecipientRepeaterControl.ascx" %>
<%-- PeopleSelectionControl in its plainest form: the controls its code uses, by their IDs; each panel holds its part,
     which PeopleSelectionControl.js shows or hides, and the two radios are one group posted under one name. --%>
<asp:Panel id="SelectPeopleTypePanel" runat="server">
<asp:Label id="SelectPeopleTypeLabel" runat="server" />
<input type="radio" id="SelectAllRadio" name="SelectPeopleType" runat="server" /><asp:Label id="SelectAllLabel" runat="server" />
<input type="radio" id="SelectFollowingRadio" name="SelectPeopleType" runat="server" /><asp:Label id="SelectFollowingLabel" runat="server" />
</asp:Panel>
<asp:Panel id="PeopleRecipientPanel" runat="server">
<asp:Label id="PeopleRecipientLabel" runat="server" />
<pb:PeopleRecipientControl id="PeopleRecipientControl" runat="server" />
</asp:Panel>
<asp:Panel id="UserFieldRecipientPanel" runat="server">
<asp:Label id="UserFieldRecipientLabel" runat="server" />
<pb:UserFieldRecipientControl id="UserFieldRecipientControl" runat="server" />
</asp:Panel>
<asp:Panel id="ListFieldRecipientPanel" runat="server">
<asp:Label id="ListFieldRecipientRepeaterLabel" runat="server" />
<pb:ListFieldRecipientRepeaterControl id="ListFieldRecipientRepeaterControl" runat="server" />
</asp:Panel>
<asp:Panel id="AnonymousRecipientPanel" runat="server">
<asp:Label id="AnonymousRecipientLabel" runat="server" />
<asp:CheckBox id="AllowAnonymousCheckBox" runat="server" />
</asp:Panel>
