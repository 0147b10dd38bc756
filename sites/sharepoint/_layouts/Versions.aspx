<%@ Page Language="C#" Inherits="Microsoft.SharePoint.ApplicationPages.VersionsPage" MasterPageFile="~/_catalogs/masterpage/default.master" %>
<%-- SharePoint's version history page (?list={id}&ID={item}): each version of the item with its values of the columns
     shown in version history. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Version History</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Version History</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table id="VersionsTable">
  <% foreach (Microsoft.SharePoint.SPListItemVersion version in m_item.Versions) { %>
    <tr><th><%= HttpUtility.HtmlEncode(version.VersionLabel) %></th><td><%= version.Created %></td><td><%= HttpUtility.HtmlEncode(version.CreatedBy.LookupValue) %></td></tr>
    <% foreach (Microsoft.SharePoint.SPField field in List.Fields) { if (field.Hidden || field.ReadOnlyField || !field.ShowInVersionHistory) continue; %>
    <tr><td></td><td><%= HttpUtility.HtmlEncode(field.Title) %></td><td><%= field.GetFieldValueAsHtml(version[field.InternalName]) %></td></tr>
    <% } %>
  <% } %>
  </table>
</asp:Content>
