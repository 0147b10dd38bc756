<%@ Control Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.ActivityTemplate.BasicActivityTemplate" %>
<%-- A step's shape on the designer's canvas: icon (the warning one while the step's settings are incomplete), title
     and labels. --%>
<div class="Activity">
  <img src="<%= Server.HtmlEncode(ActivityIconUrl) %>" alt="" />
  <div class="ActivityTitle"><%= Server.HtmlEncode(Title) %></div>
  <span class="LeftLabel"><%= Server.HtmlEncode(LeftText) %></span>
  <span class="RightLabel"><%= Server.HtmlEncode(RightText) %></span>
  <div class="BottomLabel"><%= Server.HtmlEncode(BottomText) %></div>
</div>
