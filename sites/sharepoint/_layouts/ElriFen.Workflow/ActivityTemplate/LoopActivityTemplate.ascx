<%@ Control Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.ActivityTemplate.LoopActivityTemplate" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Designer" Assembly="ElriFen" %>
<%-- A loop step: its one branch runs while the condition holds. --%>
<div class="Activity LoopActivity">
  <img src="<%= Server.HtmlEncode(ActivityIconUrl) %>" alt="" />
  <div class="ActivityTitle"><%= Server.HtmlEncode(Title) %></div>
  <span class="LeftLabel"><%= Server.HtmlEncode(LeftText) %></span>
  <span class="RightLabel"><%= Server.HtmlEncode(RightText) %></span>
  <div class="LoopBody"><wf:GenericContainer ID="ActivityContainer" runat="server" /></div>
  <div class="BottomLabel"><%= Server.HtmlEncode(BottomText) %></div>
</div>
