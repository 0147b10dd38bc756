<%@ Page Language="C#" %>
<%-- SettingRedirectPage: the batch and settings pages Server.Transfer here with the setting in Context.Items["AssociationData"]
     and the next page in RedirectUrl; the browser posts the setting on to that page. --%>
<!DOCTYPE html>
<html>
<head><title>Permission Boost</title></head>
<body onload="document.forms[0].submit();">
<form method="post" action="<%= HttpUtility.HtmlAttributeEncode(Request.QueryString["RedirectUrl"]) %>">
<input type="hidden" name="AssociationData" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Context.Items["AssociationData"])) %>" />
<noscript><input type="submit" value="Continue" /></noscript>
</form>
</body>
</html>
