<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.ResultSummaryPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.Web.UI.WebControls" %>
<%-- Batch Edit (023): the result of an edit run (?statusId=...&isEmptyFolder=false), or the note that there was nothing
     to edit (isEmptyFolder=true); links to ViewLogPage.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="finishFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="finishPageTitle" runat="server" />
  <ElriFen:ClientObjectRegister ID="ClientObjRegister" runat="server" />
</asp:Content>
