<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.ApplicationPages.SettingPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Licence" Assembly="ElriFen" Namespace="ElriFen.License" %>
<%-- Batch Edit (023): the switches of a list (?List={id}): the product on or off, bulk check-in, discard check-out,
     upload and edit, replacing the upload menu, the edit of document properties, required fields, hiding Title; with
     the licence state and the licence management link. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= pageTitle %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderTitleBreadcrumb" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <ElriFen:SiteNavigatorControlV3 ID="NavigatorControlV3" runat="server" />
  <ElriFen:SiteNavigatorControl ID="NavigatorTitleV3" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <Licence:LicenseControl ID="LicenseStatusControl" runat="server" />
  <table class="ms-propertysheet" width="100%" cellspacing="0" cellpadding="0">
  <SharePoint:InputFormSection ID="GeneralSection" runat="server" Title="General">
    <Template_InputFormControls>
      <tr><td><asp:RadioButtonList ID="FunctionSwitchRadioButtonList" runat="server" /></td></tr>
      <tr><td><asp:CheckBox ID="CheckInSwitchCheckBox" runat="server" Text="Check in" /></td></tr>
      <tr><td><asp:CheckBox ID="DiscardCheckOutSwitchCheckBox" runat="server" Text="Discard check out" /></td></tr>
      <tr><td><asp:CheckBox ID="UploadSwitchCheckBox" runat="server" Text="Upload and edit" /></td></tr>
      <tr><td><asp:CheckBox ID="ReplaceSwitchCheckBox" runat="server" Text="Replace the upload multiple documents menu" /></td></tr>
    </Template_InputFormControls>
  </SharePoint:InputFormSection>
  <SharePoint:InputFormSection ID="PropertyEditionSettingSection" runat="server" Title="Properties">
    <Template_InputFormControls>
      <tr><td><asp:CheckBox ID="EnableEditDocumentPropertiesCheckBox" runat="server" Text="Edit document properties" /></td></tr>
      <tr><td><asp:CheckBox ID="ForceToInputRequiredFieldCheckBox" runat="server" Text="Force to input required fields" /></td></tr>
      <tr><td><asp:CheckBox ID="HideTitleFieldCheckBox" runat="server" Text="Hide the Title field" /></td></tr>
    </Template_InputFormControls>
  </SharePoint:InputFormSection>
  <SharePoint:InputFormSection ID="LicenseManagementSection" runat="server" Title="Licence">
    <Template_InputFormControls>
      <tr><td><asp:HyperLink ID="LicenseManagementHyperLink" runat="server" Text="Licence management" /></td></tr>
    </Template_InputFormControls>
  </SharePoint:InputFormSection>
  </table>
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClick="CancelButton_Click" />
</asp:Content>
