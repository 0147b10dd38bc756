<%@ Page Language="C#" Inherits="ElriFen.License.Management.VerifyLicenseForm, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- Registers a licence code for the product ?FeatureId=...; the result is shown by MessageForm.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <asp:Literal ID="TitleAreaLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="ProductNameLabel" runat="server" />
  <br />
  <asp:Label ID="LicenseCodeLabel" runat="server" AssociatedControlID="LicenseCodeTextBox" />
  <asp:TextBox ID="LicenseCodeTextBox" runat="server" TextMode="MultiLine" Rows="8" Columns="80" />
  <br />
  <iframe id="hiddenframe" src="LicenseCodeForm.aspx" style="width:600px;height:32px;border:0"></iframe>
  <asp:Button ID="VerifyButton" runat="server" OnClick="VerifyButton_Click" />
</asp:Content>
