<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.ListTransfer.Pages.SiteTreePage, ElriFen" %>
<%-- List Transfer's site and list tree for choosing the destination; its script reads the tree from
     ListTransferHandler.ashx (Type=Site, Web, List, Folder). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <div id="SPBListTransferSiteTree"></div>
</asp:Content>
