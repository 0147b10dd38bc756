<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ElriFen.Workflow.SelectList" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- Picks a site and one of its lists (for the query-data step). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Select a list</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <asp:Label ID="SelectListLabel" runat="server" Text="Select a list" />
  <asp:Label ID="SelectListDescLabel" runat="server" />
  <div id="WebPanel" runat="server"><asp:Label ID="WebLabel" runat="server" Text="Site" /><asp:DropDownList ID="dplistSelectSite" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dplistSelectSite_IndexChanged" /></div>
  <div id="ListPanel" runat="server"><asp:Label ID="ListLabel" runat="server" Text="List" /><asp:DropDownList ID="dplistSelectList" runat="server" /></div>
  <input type="hidden" id="hidderList" runat="server" />
  <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOK_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel); return false;" />
</form>
</body>
</html>
