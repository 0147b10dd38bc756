<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.WorkflowDesigner" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Designer" Assembly="ElriFen" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The workflow designer: ?listID={list}&workflowID={workflow} (no workflowID: a new workflow). The ribbon's
     commands (Ribbon/Designer.*.xml) and the toolbox's activities act on the canvas through AjaxHandler.aspx. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Workflow designer</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <SharePoint:SPRibbon ID="SPRibbon1" runat="server" />
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <table>
    <tr>
      <td><div id="DivToolBox" runat="server" class="ToolBox"></div></td>
      <td><div class="WorkSpace" style="min-width:400px;min-height:300px"><wf:GenericContainer ID="workflowContainer" runat="server" /></div></td>
    </tr>
  </table>
</form>
</body>
</html>
