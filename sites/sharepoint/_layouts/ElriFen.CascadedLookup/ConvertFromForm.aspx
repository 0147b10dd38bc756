<%@ Page Language="C#" Inherits="ElriFen.CrossSiteLookup.Pages.ConvertFromForm" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%-- Converts a lookup column (of a list: ?List={id}; else a site column) to a Cross-Site Lookup or Cascaded Lookup
     column (?LookupType=the column type). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= pageTitle %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderTitleBreadcrumb" runat="server">
  <ElriFen:SiteNavigatorControl ID="SiteNavigatorControl" runat="server" />
  <ElriFen:SiteNavigatorControlV3 ID="NavigatorControlV3" runat="server" />
  <ElriFen:ListSiteMapPathControl ID="SiteMapControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorTitleV3" runat="server" />
  <SharePoint:EncodedLiteral ID="EncodedLiteralTitleArea" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageDescription" runat="server"><%= pageDescription %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:InputFormSection ID="ConverFieldsSection" runat="server" />
  <asp:DropDownList ID="LookupFieldDropDownList" runat="server" />
  <SharePoint:InputFormSection ID="UpdateToListSetting" runat="server" Title="Update all list columns based on this site column?" />
  <asp:RadioButton ID="RadPushDownYes" runat="server" GroupName="PushDown" Text="Yes" Checked="true" />
  <asp:RadioButton ID="RadPushDownNo" runat="server" GroupName="PushDown" Text="No" />
  <div>
    <asp:Button ID="OKButton" runat="server" OnClick="OKButton_Click" />
    <asp:Button ID="CancelButton" runat="server" OnClick="CancelButton_Click" CausesValidation="false" />
  </div>
</asp:Content>
