<%@ Page Language="C#" MasterPageFile="~/_catalogs/masterpage/default.master" Inherits="Microsoft.SharePoint.WebPartPages.WebPartPage" %>
<%@ Register TagPrefix="Host" Assembly="Host" Namespace="ElriFen.Host" %>
<%-- A web part page stored in the farm (a web's <File> with <WebPart> children), served at the file's URL: the zone
     holds the page's stored web parts. No line breaks between the top-level tags: Mono numbers no line for text
     between them in a page served at another URL, and its compiler refuses it. --%><asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <Host:WebPartZone ID="Main" runat="server" />
</asp:Content>