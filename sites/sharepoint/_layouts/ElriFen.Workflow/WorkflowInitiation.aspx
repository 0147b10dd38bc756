<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.WorkflowInitiation" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- Starts a workflow by hand on an item (?List={list}&ID={item}&TemplateID={association}) or on the site. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Start a workflow</title></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Start the workflow?" />
  <asp:Button ID="StartWorkflow" runat="server" Text="Start" OnClick="StartWorkflow_Click" />
  <asp:Button ID="Cancel" runat="server" Text="Cancel" OnClick="Cancel_Click" />
</form>
</body>
</html>
