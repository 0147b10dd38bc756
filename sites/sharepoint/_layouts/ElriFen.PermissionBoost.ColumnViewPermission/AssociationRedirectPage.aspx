<%@ Page Language="C#" %>
<%-- AssociationRedirectPage: the permission workflow's association pages Server.Transfer here with the setting in
     Context.Items["AssociationData"] and the next page in RedirectUrl; the browser posts the setting on to that page,
     with the association's parameters that SharePoint's AddWrkfl.aspx posted to the first one. --%>
<!DOCTYPE html>
<html>
<head><title>Permission Boost</title></head>
<body onload="document.forms[0].submit();">
<form method="post" action="<%= HttpUtility.HtmlAttributeEncode(Request.QueryString["RedirectUrl"]) %>">
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Context.Items["AssociationData"])) %>" />
<% foreach (string name in new string[] { "WorkflowDefinition", "WorkflowName", "GuidAssoc", "UpdateLists", "TaskList", "HistoryList", "AutoStartCreate", "AutoStartChange", "AllowManual" }) { if (Request.Form[name] != null) { %>
<input type="hidden" name="<%= name %>" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form[name]) %>" />
<% } } %>
<noscript><input type="submit" value="Continue" /></noscript>
</form>
</body>
</html>
