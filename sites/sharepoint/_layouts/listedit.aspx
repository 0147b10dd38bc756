<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- SharePoint's list settings page (?List={id}): the custom actions of Microsoft.SharePoint.ListEdit, the list's
     columns (to FldEdit.aspx) and the new column link (FldNew.aspx). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">List Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= HttpUtility.HtmlEncode(Microsoft.SharePoint.SPContext.Current.List.Title) %> Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:FeatureLinkSections ID="ListEditActions" Location="Microsoft.SharePoint.ListEdit" runat="server" />
  <h3>Columns</h3>
  <ul>
  <% foreach (Microsoft.SharePoint.SPField field in Microsoft.SharePoint.SPContext.Current.List.Fields) { if (field.Hidden || field.ReadOnlyField) continue; %>
    <li><a href="FldEdit.aspx?List=<%= Microsoft.SharePoint.SPContext.Current.List.ID.ToString("B") %>&amp;Field=<%= HttpUtility.UrlEncode(field.InternalName) %>"><%= HttpUtility.HtmlEncode(field.Title) %></a> (<%= HttpUtility.HtmlEncode(field.TypeDisplayName) %>)</li>
  <% } %>
  </ul>
  <a href="FldNew.aspx?List=<%= Microsoft.SharePoint.SPContext.Current.List.ID.ToString("B") %>">Create column</a>
</asp:Content>
