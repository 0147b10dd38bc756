<%@ Page Language="C#" Inherits="ElriFen.License.Management.LargestSiteCollectionForm, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The site collection with the most licence users. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <asp:Literal ID="TitleAreaLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="PageDescriptionLabel" runat="server" />
  <table class="ms-formtable">
  <tr><td>
  <asp:Label ID="UrlHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="UrlLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="TitleHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="TitleLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="DescriptionHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="DescriptionLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="AdministratorHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="AdministratorLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="EmailAddressHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="EmailAddressLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="DatabaseNameHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="DatabaseNameLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="SiteCollectionIDHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="SiteCollectionIDLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="NumberofUsersHeaderLabel" runat="server" />
  </td><td>
  <asp:Label ID="NumberofUsersLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="UserDetailsHeaderLabel" runat="server" />
  </td><td>
  <asp:HyperLink ID="UserDetailsHyperLink" runat="server" />
  </td></tr>
  </table>
  <asp:Button ID="OKButton" runat="server" />
</asp:Content>
