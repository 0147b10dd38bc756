<%@ Page Language="C#" Inherits="ElriFen.License.ProductLicenseForm, ElriFen" MasterPageFile="~/_admin/admin.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The older per-product licence page (?FeatureId=...&ProductVersion=...&Release=...): enter a licence code, servers, licensed site collections, users. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <LicenseManagement:RedirectControl ID="Redirect" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
  <asp:HyperLink ID="LicenseCenterHyperLink" runat="server" />
  <asp:Label ID="LicenseCenterLabel" runat="server" />
  <asp:Label ID="GeneralInformationTitleLabel" runat="server" />
  <table class="ms-formtable">
  <tr><td>
  <asp:Label ID="ProductNameTitleLabel" runat="server" />
  </td><td>
  <asp:Label ID="ProductNameLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="ProductDescriptionTitleLabel" runat="server" />
  </td><td>
  <asp:Label ID="ProductDescriptionLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="ProductVersionTitleLabel" runat="server" />
  </td><td>
  <asp:Label ID="ProductVersionLabel" runat="server" />
  </td></tr>
  <tr><td>
  <asp:Label ID="LicenseTypeTitleLabel" runat="server" />
  </td><td>
  <asp:Label ID="LicenseTypeLabel" runat="server" />
  <asp:RadioButton ID="ServerLicenseRadioButton" runat="server" GroupName="LicenseType" Enabled="false" />
  <asp:RadioButton ID="SiteCollectionLicenseRadioButton" runat="server" GroupName="LicenseType" Enabled="false" />
  <asp:RadioButton ID="FarmLicenseRadioButton" runat="server" GroupName="LicenseType" Enabled="false" />
  </td></tr>
  <tr id="LicenseCategoryTr" runat="server"><td><asp:Label ID="LicenseCategoryTitleLabel" runat="server" /></td><td><asp:Label ID="LicenseCategoryLabel" runat="server" /></td></tr>
  <tr id="NonProductionTr" runat="server"><td><asp:Label ID="NonProductionTitleLabel" runat="server" /></td><td><asp:Label ID="NonProductionLabel" runat="server" /></td></tr>
  <tr id="LicenseExpirationDateTr" runat="server"><td><asp:Label ID="LicenseExpirationDateTitleLabel" runat="server" /></td><td><asp:Label ID="LicenseExpirationDateLabel" runat="server" /></td></tr>
  <tr id="PremiumSupportTr" runat="server"><td><asp:Label ID="PremiumSupportTitleLabel" runat="server" /></td><td><asp:Label ID="PremiumSupportLabel" runat="server" /></td></tr>
  <tr id="LicensedServerNumberTr" runat="server"><td><asp:Label ID="LicensedServerNumberTitleLabel" runat="server" /></td><td><asp:Label ID="LicensedServerNumberLabel" runat="server" /></td></tr>
  <tr id="ServerCodeTr" runat="server"><td><asp:Label ID="ServerCodeTitleLabel" runat="server" /></td><td><asp:Label ID="ServerCodeLabel" runat="server" /></td></tr>
  <tr id="FarmIDTr" runat="server"><td><asp:Label ID="FarmIDTitleLabel" runat="server" /></td><td><asp:Label ID="FarmIDLabel" runat="server" /></td></tr>
  <tr id="LargestSiteCollectionTr" runat="server"><td><asp:Label ID="LargestSiteCollectionTitleLabel" runat="server" /></td><td><asp:HyperLink ID="LargestSiteCollectionHyperLink" runat="server" /></td></tr>
  <tr><td>
  <asp:Label ID="PurchaseProductTitleLabel" runat="server" />
  </td><td>
  <asp:HyperLink ID="PurchaseProductHyperLink" runat="server" />
  </td></tr>
  </table>
  <asp:Panel ID="ServerSelectionPanel" runat="server">
    <asp:Label ID="ServerSelectionTitleLabel" runat="server" />
    <asp:Label ID="ServerSelectionDescriptionLabel" runat="server" />
    <ElriFen:GridControl ID="ServerGridControl" runat="server" />
  </asp:Panel>
  <asp:Panel ID="SiteCollectionListPanel" runat="server">
    <asp:HyperLink ID="ViewSiteCollectionInfoLink" runat="server" />
    <asp:Label ID="LicensedSiteCollectionsTitleLabel" runat="server" />
    <asp:Label ID="LicensedSiteCollectionsDescriptionLabel" runat="server" />
    <ElriFen:GridControl ID="SiteCollectionaGridControl" runat="server" />
  </asp:Panel>
  <asp:Label ID="LicenseActivationTitleLabel" runat="server" />
  <asp:Label ID="LicenseActivationDescriptionLabel" runat="server" />
  <asp:TextBox ID="LicenseTextBox" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
  <asp:RequiredFieldValidator ID="LicenseRequiredValidator" runat="server" ControlToValidate="LicenseTextBox" Display="Dynamic" />
  <asp:CustomValidator ID="LicenseCustomValidator" runat="server" ControlToValidate="LicenseTextBox" Display="Dynamic" />
  <asp:Label ID="LicenseMessageLabel" runat="server" Visible="false" />
  <iframe id="hiddenframe" src="LicenseCodeForm.aspx" style="display:none" onload="frameload()"></iframe>
  <asp:Button ID="BrowseButton" runat="server" CausesValidation="false" />
  <asp:Button ID="ValidateButton" runat="server" OnClick="ValidateButton_Click" />
</asp:Content>
