<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.RecoverWorkfow" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- Asks whether the designer restores the unsaved draft (?workflowID={workflow}). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Restore the draft</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <asp:Label ID="lblHit" runat="server" />
  <asp:Button ID="btnOk" runat="server" Text="OK" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
</form>
</body>
</html>
