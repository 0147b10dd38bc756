<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ListFieldRecipientRepeaterControl, ElriFen" %>
<%-- ListFieldRecipientRepeaterControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Table id="ListFieldRecipientTable" runat="server" />
<asp:HyperLink id="AddLink" runat="server" />
<asp:HiddenField id="BasicDataField" runat="server" />
<asp:HiddenField id="NumberField" runat="server" />
<asp:HiddenField id="DisplayField" runat="server" />
