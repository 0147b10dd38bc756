<%@ Page Language="C#" Inherits="ElriFen.License.Management.GenerateLicenseForm, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The licence request: server code, farm id or a site collection, downloaded as XML by LicenseCodeDownloadForm.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <asp:Literal ID="TitleAreaLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Panel ID="InputPanel" runat="server">
    <asp:Label ID="LicenseDecriptionLabel" runat="server" />
    <br />
    <asp:Label ID="LicenseTypeLabel" runat="server" />
    <br />
    <asp:RadioButton ID="ServerLicenseRadioButton" runat="server" GroupName="LicenseType" Checked="true" />
    <asp:Label ID="ServerCodeTextLabel" runat="server" />
    <asp:Label ID="ServerCodeValueLabel" runat="server" />
    <asp:HiddenField ID="ServerCodeHiddenField" runat="server" />
    <br />
    <asp:RadioButton ID="FarmLiscenseRadioButton" runat="server" GroupName="LicenseType" />
    <asp:Label ID="FarmIdTextLabel" runat="server" />
    <asp:Label ID="FarmIdValueLabel" runat="server" />
    <asp:Label ID="FarmUserTextLabel" runat="server" />
    <asp:Label ID="FarmUserValueLabel" runat="server" />
    <br />
    <asp:RadioButton ID="SiteCollectionRadioButton" runat="server" GroupName="LicenseType" />
    <asp:Label ID="SiteCollectionTextLabel" runat="server" />
    <asp:HyperLink ID="SiteCollectionValueLabel" runat="server" />
    <asp:Label ID="SiteCollectionIdTextLabel" runat="server" />
    <asp:Label ID="SiteCollectionIdValueLabel" runat="server" />
    <SharePoint:SPLinkButton ID="SiteCollectionChangeButton" runat="server" />
    <asp:Label ID="SiteCollectionIdValidateLabel" runat="server" />
    <br />
    <asp:Button ID="DownloadButton" runat="server" OnClientClick="return SPB.GLF.download();" />
    <asp:Button ID="CloseButton" runat="server" OnClientClick="window.close(); return false;" />
  </asp:Panel>
</asp:Content>
