<%@ Page Language="C#" MasterPageFile="~/_catalogs/masterpage/default.master" Inherits="Microsoft.SharePoint.WebPartPages.WebPartPage" %>
<%@ Register TagPrefix="WebPartPages" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebPartPages" %>
<%-- A list's form page (DispForm, EditForm, NewForm.aspx): the list form web part shows the item of the query
     string's ID in the mode of the page's name. No line breaks between the top-level
     tags: Mono numbers no line for text between them in a page served at another URL, and its compiler refuses it. --%><asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= Microsoft.SharePoint.SPContext.Current.List.Title %></asp:Content><asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= Microsoft.SharePoint.SPContext.Current.List.Title %></asp:Content><asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <WebPartPages:ListFormWebPart ID="ListFormWebPart" runat="server" />
</asp:Content>