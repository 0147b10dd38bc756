<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.SiteWorkflowSettings" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The site's workflows, list by list: unpublished, modified and published; a new one starts by choosing its list
     (SiteWorkflowSettingsSelectList.aspx). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <asp:HyperLink ID="CreateWorkflowImageHyperLink" runat="server" ImageUrl="/_layouts/images/newitem.gif" />
  <asp:HyperLink ID="CreateWorkflowHyperLink" runat="server"><SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Create a workflow" /></asp:HyperLink>
  <h3>Unpublished</h3>
  <table class="Unpublished"><asp:Repeater ID="DraftRepeater" runat="server"><ItemTemplate><tr><td><a href="<%# Server.HtmlEncode(Convert.ToString(Eval("Href"))) %>"><%# Eval("Title") %></a></td><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <h3>Modified</h3>
  <table class="Modified"><asp:Repeater ID="modifyRepeater" runat="server"><ItemTemplate><tr><td><a href="<%# Server.HtmlEncode(Convert.ToString(Eval("Href"))) %>"><%# Eval("Title") %></a></td><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <h3>Published</h3>
  <table class="Published"><asp:Repeater ID="ReleaseRepeater" runat="server"><ItemTemplate><tr><td><a href="<%# Server.HtmlEncode(Convert.ToString(Eval("Href"))) %>"><%# Eval("Title") %></a></td><td><a href="WorkflowDesigner.aspx?ListID=<%# Server.UrlEncode(Convert.ToString(Eval("ListID"))) %>&amp;workflowID=<%# Server.UrlEncode(Convert.ToString(Eval("WorkflowID"))) %>"><%# Server.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("Modified"))) %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ModifiedBy"))) %></td></tr></ItemTemplate></asp:Repeater></table>
  <SharePoint:EncodedLiteral ID="EncodedLiteral7" runat="server" Text="" />
</asp:Content>
