<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.ListItemNotExistPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): the step of the one-by-one edit for an item that no longer exists or may not be edited
     (?List={id}&items=1|2|3&DeletedID=2, access=0), with the previous and next steps. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Item not found</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPRibbon ID="Ribbon" runat="server" />
  <asp:Button ID="ImagePrev" runat="server" Text="Previous" OnClick="OnPrevButtonClick" />
  <asp:Label ID="TotalCount" runat="server" />
  <asp:Button ID="ImageNext" runat="server" Text="Next" OnClick="OnNextButtonClick" />
  <asp:Button ID="OKButton" runat="server" Text="Next" OnClick="OnNextButtonClick" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClientClick="window.frameElement.cancelPopUp(); return false;" />
</asp:Content>
