<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ProgressPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.Web.UI.WebControls" %>
<%-- Batch Edit (023): the progress of an edit run as a status operation (?statusId=...); its script polls the status and
     goes on to ResultSummaryPage.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="processFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="processPageTitle" runat="server" />
  <ElriFen:ClientObjectRegister ID="ClientObjRegister" runat="server" />
</asp:Content>
