<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.WorkflowSettings" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- A list's workflows: ?ListID={list}. The unpublished, modified and published ones, each opening the designer, and
     the link that creates a new one. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Workflow settings</title></head>
<body>
<form id="form1" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <asp:Panel ID="panel1" runat="server">
    <asp:HyperLink ID="CreateWorkflowImageHyperLink" runat="server" ImageUrl="/_layouts/images/newitem.gif" />
    <asp:HyperLink ID="CreateWorkflowHyperLink" runat="server"><SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Create a workflow" /></asp:HyperLink>
  </asp:Panel>
  <h3>Unpublished</h3>
  <table class="Unpublished"><asp:Repeater ID="UnpublishedRepeater" runat="server"><ItemTemplate><tr><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>&amp;src=<%# CurrentUrl %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <h3>Modified</h3>
  <table class="Modified"><asp:Repeater ID="ModifiedRepeater" runat="server"><ItemTemplate><tr><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>&amp;src=<%# CurrentUrl %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <h3>Published</h3>
  <table class="Published"><asp:Repeater ID="ReleasedRepeater" runat="server"><ItemTemplate><tr><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>&amp;src=<%# CurrentUrl %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <SharePoint:EncodedLiteral ID="EncodedLiteral6" runat="server" Text="" />
</form>
</body>
</html>
