<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.Settings" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%-- Batch Edit (023): the metadata-edit settings (MetaDataEdit.ascx) of a list (?List={id}), of the site (no List) or of
     the site collection (?RootSetting=1). Its class is Settings, in Layouts/Settings.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Batch Edit Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <SharePoint:EncodedLiteral ID="labFormTitle" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderTitleBreadcrumb" runat="server">
  <SharePoint:UIVersionedContent ID="NavigatorV4" runat="server" UIVersion="4" />
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server"><%= PageDescription %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Panel ID="ListPannel" runat="server" />
</asp:Content>
