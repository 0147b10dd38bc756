<%@ Control Language="C#" %>
<%-- Central Administration's top navigation bar (~/_controltemplates/TopNavBar.ascx): its tabs come from the
     administration site map (the provider SPXmlAdminContentMapProvider, ~/_admin/admin.sitemap). --%>
<asp:SiteMapDataSource ID="topSiteMap" runat="server" SiteMapProvider="SPXmlAdminContentMapProvider" ShowStartingNode="false" />
<asp:Menu ID="TopNavigationMenu" runat="server" DataSourceID="topSiteMap" Orientation="Horizontal" />
