<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.UserFieldRecipientControl, ElriFen" %>
<%-- UserFieldRecipientControl in its plainest form: the controls its code uses, by their IDs; the check box div holds
     the person columns (redrawn by the advanced choice's callback), the advanced div its two radios, one group. --%>
<div id="UserFieldCheckBoxsDiv" runat="server"><asp:CheckBoxList id="UserFieldCheckBoxList" runat="server" /></div>
<div id="SeparatorDiv" runat="server"></div>
<div id="AdvancedUserFieldDiv" runat="server">
<asp:RadioButton id="AdvancedUserFieldYesRadio" GroupName="AdvancedUserField" runat="server" />
<asp:RadioButton id="AdvancedUserFieldNoRadio" GroupName="AdvancedUserField" runat="server" />
</div>
<asp:HiddenField id="DataField" runat="server" />
<asp:HiddenField id="PostbackField" runat="server" />
