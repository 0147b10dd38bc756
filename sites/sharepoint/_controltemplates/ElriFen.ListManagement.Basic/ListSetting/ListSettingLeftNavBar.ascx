<%@ Control Language="C#" Inherits="ElriFen.ListManagement.CONTROLTEMPLATES.ListSetting.ListSettingLeftNavBar, ElriFen" %>
<%@ Import Namespace="ElriFen.ListManagement.Basic" %>
<%-- Left navigation of ListSetting.aspx and SiteSetting.aspx: a link per module of the catalogue (Groups), each to the
     same settings page with the module's feature id (and the list). --%>
<ul id="ListSettingLeftNavBar">
<% if (Groups != null) foreach (Group group in Groups) { %>
  <li><span class="group"><%= HttpUtility.HtmlEncode(group.GroupName) %></span>
    <ul>
    <% foreach (Module module in group.Modules) { %>
      <li><a href="<%= LeftNavUrl %>?Module=<%= module.FeatureId %><%= List %>"><%= HttpUtility.HtmlEncode(module.Title) %></a></li>
    <% } %>
    </ul>
  </li>
<% } %>
</ul>
