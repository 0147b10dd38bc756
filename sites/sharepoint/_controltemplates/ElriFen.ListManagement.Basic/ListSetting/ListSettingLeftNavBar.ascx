<%@ Control Language="C#" Inherits="ElriFen.ListManagement.CONTROLTEMPLATES.ListSetting.ListSettingLeftNavBar, ElriFen" %>
<%-- Left navigation of ListSetting.aspx and SiteSetting.aspx: a link per module of the catalogue (Groups), each to the
     same settings page with the module's feature id (and the list). --%>
<ul id="ListSettingLeftNavBar">
<% if (Groups != null) foreach (ElriFen.ListManagement.Basic.Group group in Groups) { %>
  <li><span class="group"><%= HttpUtility.HtmlEncode(group.GroupName) %></span>
    <ul>
    <% foreach (ElriFen.ListManagement.Basic.Module module in group.Modules) { %>
      <li><a href="<%= LeftNavUrl %>?Module=<%= module.FeatureId %><%= List %>"><%= HttpUtility.HtmlEncode(module.Title) %></a></li>
    <% } %>
    </ul>
  </li>
<% } %>
</ul>
