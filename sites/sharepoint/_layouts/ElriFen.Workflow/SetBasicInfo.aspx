<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.SetBasicInfo" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The workflow's name and description (?workflowID={workflow}&listID={list}); OK hands them to the designer. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Name and description</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <asp:Label ID="lblName" runat="server" Text="Name" />
  <asp:HiddenField ID="txtOriginalName" runat="server" />
  <SharePoint:InputFormTextBox ID="txtName" runat="server" />
  <span id="txtNameRequired" runat="server" style="display:none">A name is required.</span>
  <span id="txtWorkflowNameInvalid" runat="server" style="display:none">The name holds characters a workflow name cannot.</span>
  <span id="txtWorkflowNameTooLong" runat="server" style="display:none">The name is too long.</span>
  <asp:Label ID="lblDescription" runat="server" Text="Description" />
  <SharePoint:InputFormTextBox ID="txtDescription" runat="server" TextMode="MultiLine" />
  <asp:Button ID="btnOk" runat="server" Text="OK" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
</form>
</body>
</html>
