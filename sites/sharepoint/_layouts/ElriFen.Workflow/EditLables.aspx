<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.EditLables" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- A step's title and labels on the canvas (?workflowID={workflow}&sequenceActivityID={activity}). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Labels</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <asp:TextBox ID="txtTitle" runat="server" /><asp:RequiredFieldValidator ID="txtTitleRequired" runat="server" ControlToValidate="txtTitle" Text="A title is required." />
  <SharePoint:InputFormTextBox ID="txtLeftLabel" runat="server" />
  <SharePoint:InputFormTextBox ID="txtRightLabel" runat="server" />
  <SharePoint:InputFormTextBox ID="txtBottomLabel" runat="server" />
  <asp:Button ID="btnSave" runat="server" Text="OK" OnClick="btnOK_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel); return false;" />
</form>
</body>
</html>
