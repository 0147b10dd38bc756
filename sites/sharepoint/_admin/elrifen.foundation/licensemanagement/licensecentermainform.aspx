<%@ Page Language="C#" Inherits="ElriFen.License.Management.LicenseCenterMainForm, ElriFen" MasterPageFile="~/_admin/admin.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The licence centre (Central Administration): every ElriFen product with its licence status; details load by callback. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <%= pageTitleInArea %>
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <asp:Panel ID="WaitingPanel" runat="server">
    <asp:Literal ID="WaitingLiteral" runat="server" />
    <Web:ProgressControl ID="IntializeProgressControl" runat="server" />
  </asp:Panel>
  <asp:Panel ID="MainPanel" runat="server">
    <asp:Label ID="LicenseInfomationLabel" runat="server" />
    <table class="ms-formtable">
    <tr><td>
    <asp:Label ID="LargestSiteCollectionUserNumberTitleLabel" runat="server" />
    </td><td>
    <asp:Label ID="LargestSiteCollectionUserNumberLabel" runat="server" />
    <LicenseManagement:ImageContainer ID="LargetSiteCollectionUserNumberLinkButton" runat="server" onclick="window.open('/_admin/elrifen.foundation/licensemanagement/LargestSiteCollectionForm.aspx');" />
    <asp:HyperLink ID="UserDetailHyperLink" runat="server" />
    </td></tr>
    <tr><td>
    <asp:Label ID="ServerCodeTitleLabel" runat="server" />
    </td><td>
    <asp:Label ID="ServerCodeLabel" runat="server" />
    </td></tr>
    <tr><td>
    <asp:Label ID="FarmIDTitleLabel" runat="server" />
    </td><td>
    <asp:Label ID="FarmIDLabel" runat="server" />
    </td></tr>
    </table>
    <asp:Label ID="ServerSelectionDescriptionLabel" runat="server" />
    <LicenseManagement:GenerateImageContainer ID="ServerGenerateLicenseButton" runat="server" onclick="window.open('/_admin/elrifen.foundation/licensemanagement/GenerateLicenseForm.aspx');" />
    <asp:Label ID="DownloadLicenseDesc" runat="server" />
    <ElriFen:GridControl ID="LicenseGridControl" runat="server" />
  </asp:Panel>
</asp:Content>
