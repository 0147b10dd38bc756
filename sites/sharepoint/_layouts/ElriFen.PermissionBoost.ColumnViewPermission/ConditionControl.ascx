<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.ConditionControl, ElriFen" %>
<%-- ConditionControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:DropDownList id="FieldDropDownList" runat="server" />
<asp:DropDownList id="OperatorDropDownList" runat="server" />
<asp:DropDownList id="FunctionDropDownList" runat="server" />
<asp:TextBox id="ExpressionTextBox" runat="server" />
<asp:Panel id="ConditionHelpPanel" runat="server" />
<asp:CustomValidator id="ExpressionValidator" runat="server" />
<asp:Label id="FailureStateLabel" runat="server" />
<asp:Label id="TestStateLabel" runat="server" />
<asp:HyperLink id="AlertConditionHelpLink" runat="server" />
<asp:HyperLink id="FeildHelpLink" runat="server" />
<asp:HyperLink id="OperatorHelpLink" runat="server" />
<asp:HyperLink id="FunctionHelpLink" runat="server" />
<button id="TestButton" runat="server" onserverclick="TestButton_Click"></button>
