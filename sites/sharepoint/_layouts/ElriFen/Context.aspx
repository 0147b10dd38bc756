<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%-- Shows the SharePoint context that the host made from this request: web from the URL, list and item from the
     query string (?List={guid}&ID=n), user from the Basic header or the farm's default user. --%>
<!DOCTYPE html>
<html>
<head><title>SharePoint context</title></head>
<body>
<% SPContext context = SPContext.Current; %>
<dl>
  <dt>Site</dt><dd id="site"><%= context.Site.Url %></dd>
  <dt>Web</dt><dd id="web"><%= context.Web.Title %></dd>
  <dt>List</dt><dd id="list"><%= context.List == null ? "" : context.List.Title %></dd>
  <dt>Item</dt><dd id="item"><%= context.ListItem == null ? "" : context.ListItem.Title %></dd>
  <dt>User</dt><dd id="user"><%= context.Web.CurrentUser == null ? "" : context.Web.CurrentUser.LoginName %></dd>
</dl>
</body>
</html>
