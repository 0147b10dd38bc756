<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.RequestDataEdit" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The request-data form: ?List={task list id}&ID={task id}. The person asked enters the data the workflow's step
     asks for and submits; the item the workflow runs on is shown below. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Request data</title></head>
<body>
<form id="form1" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <asp:Label ID="TaskInfoLabel" runat="server" Text="Please enter the data requested" />
  <asp:Table ID="FormTable" runat="server" />
  <asp:Label ID="RelateItemInfoLable" runat="server" Text="Item" />
  <asp:Table ID="rptProperties" runat="server" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
  <asp:Button ID="BtnSubmit" runat="server" Text="Submit" OnClick="BtnSubmit_Click" />
  <asp:Button ID="BtnCancel" runat="server" Text="Cancel" OnClick="BtnCancel_Click" />
</form>
</body>
</html>
