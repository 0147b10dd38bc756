<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.SiteWorkflowSettingsSelectList" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The list a new workflow of the site belongs to. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select a list</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <asp:Label ID="lblDescription" runat="server" Text="The list the workflow runs on" />
  <asp:DropDownList ID="DropDownList_SiteListCollection" runat="server" />
  <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel); return false;" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
</form>
</body>
</html>
