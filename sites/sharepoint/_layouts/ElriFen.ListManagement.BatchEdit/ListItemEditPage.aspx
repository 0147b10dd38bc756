<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ListItemEditPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the edit of many items of a list that is no library (?List={id}&items=1|2|3&folders=): the columns
     ticked on the form are written to every item; the run goes on in ProgressPage.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="labFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server"><script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"></script></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPRibbon ID="Ribbon" runat="server" />
  <BatchEdit:BatchEditForm ID="PropertyEditForm" runat="server" TemplateName="SPB_LM_BatchEdit_Template" ControlMode="Edit" />
  <asp:Label ID="Message" runat="server" />
  <SharePoint:FormDigest runat="server" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClientClick="window.frameElement.cancelPopUp(); return false;" />
</asp:Content>
