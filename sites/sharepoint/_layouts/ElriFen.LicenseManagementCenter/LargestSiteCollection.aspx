<%@ Page Language="C#" Inherits="ElriFen.License.LargestSiteCollection, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The site collection with the most licence users (older licence pages). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Label ID="PageTitleLabel" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="PageDescriptionLabel" runat="server" />
  <asp:Table ID="SiteCollectionInfoTable" runat="server">
    <asp:TableRow><asp:TableCell><asp:Label ID="UrlLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="TitleLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="DescriptionLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="AdministratorLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="EmailAddressLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="DatabaseNameLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="SiteCollectionIDHeaderLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="SiteCollectionIDLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="NumberofUsersHeaderLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="NumberofUsersLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="UserDetailsHeaderLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:HyperLink ID="UserDetailsHyperLink" runat="server" /></asp:TableCell></asp:TableRow>
  </asp:Table>
  <asp:Button ID="OKButton" runat="server" />
</asp:Content>
