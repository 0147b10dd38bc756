<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.AutoCompleteSettings" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%-- Batch Edit (023): the auto-complete settings of a list (?List={id}): the text columns switched on
     (AutoCompleteListSetting.ascx). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Auto-complete Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <SharePoint:EncodedLiteral ID="labFormTitle" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderTitleBreadcrumb" runat="server">
  <SharePoint:UIVersionedContent ID="NavigatorV4" runat="server" UIVersion="4" />
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <SharePoint:UIVersionedContent ID="NavigatorV3" runat="server" UIVersion="3" />
  <ElriFen:SiteNavigatorControlV3 ID="NavigatorControlV3" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server"><%= PageDescription %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Panel ID="ListPannel" runat="server" />
</asp:Content>
