<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.ViewLogPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.Web.UI.WebControls" %>
<%-- Batch Edit (023): the messages of an edit run (?statusId=...): item, category and text, a page at a time. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="ViewLogFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:ScriptManager runat="server" />
  <asp:Label ID="ViewLogPageTitle" runat="server" />
  <asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
      <asp:GridView ID="gridViewLog" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" OnPageIndexChanging="gridViewLog_PageIndexChanging">
        <Columns>
          <asp:BoundField DataField="itemName" />
          <asp:BoundField DataField="errorType" />
          <asp:BoundField DataField="errorContent" />
        </Columns>
        <PagerSettings Mode="NextPreviousFirstLast" />
      </asp:GridView>
    </ContentTemplate>
  </asp:UpdatePanel>
  <asp:Button ID="viewLogPageClose" runat="server" OnClientClick="window.frameElement.commitPopup(); return false;" />
  <ElriFen:ClientObjectRegister ID="ClientObjRegister" runat="server" />
</asp:Content>
