<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.BatchApprovalPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): approves, rejects or sets pending the selected items of a list with content approval
     (?List={id}&ID=1,2,3; IsDlg=1 in the ribbon's dialog). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Approve/Reject</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><asp:Label ID="LabelPageTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:InputFormSection ID="approveDescription" runat="server" Title="Approval Status" />
  <asp:RadioButtonList ID="RadioBtnApprovalStatus" runat="server" />
  <asp:TextBox ID="Comments" runat="server" TextMode="MultiLine" />
  <asp:Button ID="BtnSubmit" runat="server" Text="OK" OnClick="BtnSubmit_Click" />
</asp:Content>
