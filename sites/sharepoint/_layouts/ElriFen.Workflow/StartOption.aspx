<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.StartOption" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- How the workflow starts (by hand, on a new item, on a change) and its task list. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Start options</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <asp:Label ID="StartOptions" runat="server" Text="Start options" />
  <asp:CheckBox ID="chkStartmanullay" runat="server" Text="Allow this workflow to be started manually" />
  <asp:CheckBox ID="chkStartOnCreated" runat="server" Text="Start when a new item is created" />
  <asp:CheckBox ID="chkStartOnModified" runat="server" Text="Start when an item is changed" />
  <asp:Label ID="TaskList" runat="server" Text="Task list" />
  <asp:DropDownList ID="listboxTaskList" runat="server" />
  <asp:Button ID="btnOk" runat="server" Text="OK" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
</form>
</body>
</html>
