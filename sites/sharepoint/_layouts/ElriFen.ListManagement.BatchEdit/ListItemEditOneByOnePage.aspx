<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ListItemEditOneByOnePage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the one-by-one edit of list items (?List={id}&items=1|2|3&folders=&ID=2): the item on screen is
     saved, then the page goes on to the next one (ImagePrev and ImageNext step without saving). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="labFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><asp:Label ID="labPageTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server"><script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"></script></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPRibbon ID="Ribbon" runat="server" />
  <BatchEdit:EditOneByOneForm ID="PropertyEditForm" runat="server" TemplateName="SPB_LM_BathEdit_OneByOne_Template" />
  <asp:Label ID="Message" runat="server" />
  <SharePoint:FormDigest runat="server" />
  <asp:Button ID="ImagePrev" runat="server" Text="Previous" OnClick="Prev_Click" />
  <asp:Label ID="TotalCount" runat="server" />
  <asp:Button ID="ImageNext" runat="server" Text="Next" OnClick="Next_Click" />
  <asp:Button ID="OKButton" runat="server" Text="Save and next" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClientClick="window.frameElement.cancelPopUp(); return false;" />
</asp:Content>
