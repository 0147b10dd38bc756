<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.VariablesSettings" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The workflow's variables (?workflowID={workflow}&listID={list}); each opens AddVariable.aspx in the dialog. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Variables</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <table class="Variables">
    <asp:Repeater ID="VariablesRepeater" runat="server"><ItemTemplate><tr><td><a href="AddVariable.aspx?workflowID=<%# HttpUtility.UrlEncode(Request.QueryString["workflowID"]) %>&amp;variableName=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("Name"))) %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><asp:Label ID="lblVariableType" runat="server" /></td></tr></ItemTemplate></asp:Repeater>
  </table>
  <asp:Literal ID="addNewVarible" runat="server" />
  <asp:Button ID="btnOK" runat="server" Text="OK" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
</form>
</body>
</html>
