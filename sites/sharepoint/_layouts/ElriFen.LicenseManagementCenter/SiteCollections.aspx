<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration" %>
<%-- The farm's site collections with their licence users (captions from ElriFen.License.SiteCollectionsPage). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= ElriFen.License.SiteCollectionsPage.PageTitleLiteralText %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= ElriFen.License.SiteCollectionsPage.PageTitleLiteralText %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <p><%= ElriFen.License.SiteCollectionsPage.PageDescription %></p>
  <table class="ms-listviewtable" id="SiteCollections">
    <tr><th>URL</th><th><%= ElriFen.License.SiteCollectionsPage.SiteIDHeader %></th><th><%= ElriFen.License.SiteCollectionsPage.UserAmountHeader %></th><th><%= ElriFen.License.SiteCollectionsPage.UserDetailsHeader %></th></tr>
<% foreach (SPWebApplication application in SPFarm.Local.WebApplications) {
     foreach (SPSite site in application.Sites) { %>
    <tr><td><%= HttpUtility.HtmlEncode(site.Url) %></td><td><%= site.ID.ToString("B") %></td><td><%= ElriFen.License.LicenseUtilityEx.CalculateUserCount(site) %></td>
        <td><a href="ProductLicenseForm.aspx?GetUserDetail=true&amp;SitedId=<%= site.ID %>"><%= ElriFen.License.SiteCollectionsPage.UserDetailsText %></a></td></tr>
<%   }
   } %>
  </table>
</asp:Content>
