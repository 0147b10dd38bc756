<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- SharePoint's site settings page: the custom actions of Microsoft.SharePoint.SiteSettings. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Site Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Site Settings</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:FeatureLinkSections ID="SiteSettingsActions" Location="Microsoft.SharePoint.SiteSettings" runat="server" />
</asp:Content>
