<%@ Page Language="C#" MasterPageFile="~/_layouts/dialog.master" Inherits="ElriFen.ListTransfer.Pages.SiteTreePage, ElriFen" %>
<%-- List Transfer's site and list tree for choosing the destination (a dialog); its script (SiteTreePage.js) reads the
     tree from ListTransferHandler.ashx (Type=Site, Web, List, Folder) and hands the chosen URL back on OK. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <script type="text/javascript" src="/_layouts/15/ElriFen.ListTransfer/SiteTreePage.js"></script>
  <div id="SPBListTransferSiteTree"></div>
</asp:Content>
