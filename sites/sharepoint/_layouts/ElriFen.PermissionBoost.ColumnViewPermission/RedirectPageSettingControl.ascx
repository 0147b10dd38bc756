<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.RedirectPageSettingControl, ElriFen" %>
<%-- RedirectPageSettingControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Label id="RedirectPageSettingLabel" runat="server" />
<asp:CheckBox id="EnableRedirectPageCheckBox" runat="server" />
<asp:Label id="ViewUnavailableMsgLabel" runat="server" />
<asp:TextBox id="ViewUnavailableMsgTextBox" runat="server" />
<asp:Label id="AllViewUnavailableMsgLabel" runat="server" />
<asp:TextBox id="AllViewUnavailableMsgTextBox" runat="server" />
<asp:Label id="NextViewButtonMsgLabel" runat="server" />
<asp:TextBox id="NextViewButtonMsgTextBox" runat="server" />
<asp:Label id="HomePageButtonMsgLabel" runat="server" />
<asp:TextBox id="HomePageButtonMsgTextBox" runat="server" />
