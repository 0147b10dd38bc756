<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ListFieldRecipientControl, ElriFen" %>
<%@ Register TagPrefix="pb" TagName="UserFieldRecipientControl" Src="UserFieldRecipientControl.ascx" %>
<%@ Register TagPrefix="pb" TagName="ConditionControl" Src="ConditionControl.ascx" %>
<%-- ListFieldRecipientControl in its plainest form: the controls its code uses, by their IDs; a
     site or list change redraws the two panels from what the server renders of their contents. --%>
<asp:Label id="SelectWebLabel" runat="server" />
<asp:Label id="SelectListLabel" runat="server" />
<asp:DropDownList id="SelectWebList" runat="server" />
<asp:Label id="SelectWebWarningLabel" runat="server" />
<asp:DropDownList id="SelectListList" runat="server" />
<asp:Label id="SelectFieldLabel" runat="server" />
<asp:Panel id="UserFieldRecipientPanel" runat="server">
<pb:UserFieldRecipientControl id="UserFieldRecipientControl" runat="server" />
</asp:Panel>
<asp:CheckBox id="EnableConditionCheckBox" runat="server" />
<asp:Label id="SelectItemsLabel" runat="server" />
<asp:Panel id="ConditionPanel" runat="server">
<pb:ConditionControl id="ConditionControl" runat="server" />
</asp:Panel>
<asp:HiddenField id="DataField" runat="server" />
<asp:HiddenField id="HideThisField" runat="server" />
