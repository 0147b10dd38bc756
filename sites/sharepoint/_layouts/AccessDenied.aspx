<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase" MasterPageFile="~/_layouts/application.master" %>
<%-- Stands in for SharePoint's access-denied page (_layouts/AccessDenied.aspx), where the products send a user without
     the rights: it says so, with a link back to the page named by Source (a URL on this server; the site's settings
     page otherwise). --%>
<script runat="server">
    string BackUrl
    {
        get
        {
            // Some callers encode it twice (029's UrlRedirector): decoded once more here.
            string source = HttpUtility.UrlDecode(Request.QueryString["Source"] ?? string.Empty);
            Uri back;
            return source.Length > 0 && Uri.TryCreate(Request.Url, source, out back) && back.Authority == Request.Url.Authority
                ? back.ToString() : Web.Url.TrimEnd('/') + "/_layouts/settings.aspx";
        }
    }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Access denied</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Access denied</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <div id="AccessDeniedText">Access denied. You do not have permission to perform this action or access this resource.</div>
  <a id="GoBack" href="<%= HttpUtility.HtmlAttributeEncode(BackUrl) %>">Go back</a>
</asp:Content>
