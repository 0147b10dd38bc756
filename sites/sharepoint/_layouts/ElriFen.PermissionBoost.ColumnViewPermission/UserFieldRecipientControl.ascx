<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.UserFieldRecipientControl, ElriFen" %>
<%-- UserFieldRecipientControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:CheckBoxList id="UserFieldCheckBoxList" runat="server" />
<asp:RadioButton id="AdvancedUserFieldYesRadio" runat="server" />
<asp:RadioButton id="AdvancedUserFieldNoRadio" runat="server" />
<div id="AdvancedUserFieldDiv" runat="server"></div>
<div id="SeparatorDiv" runat="server"></div>
<div id="UserFieldCheckBoxsDiv" runat="server"></div>
<asp:HiddenField id="DataField" runat="server" />
<asp:HiddenField id="PostbackField" runat="server" />
