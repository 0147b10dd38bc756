<%@ Control Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.ActivityTemplate.BranchActivityTemplate" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Designer" Assembly="ElriFen" %>
<%-- A step with two branches (condition, approval): the first branch on the left, the second on the right. --%>
<div class="Activity BranchActivity">
  <img src="<%= Server.HtmlEncode(ActivityIconUrl) %>" alt="" />
  <div class="ActivityTitle"><%= Server.HtmlEncode(Title) %></div>
  <span class="LeftLabel"><%= Server.HtmlEncode(LeftText) %></span>
  <span class="RightLabel"><%= Server.HtmlEncode(RightText) %></span>
  <table class="Branches"><tr>
    <td class="LeftBranch"><wf:GenericContainer ID="LeftContainer" runat="server" /></td>
    <td class="RightBranch"><wf:GenericContainer ID="RightContainer" runat="server" /></td>
  </tr></table>
  <div class="BottomLabel"><%= Server.HtmlEncode(BottomText) %></div>
</div>
