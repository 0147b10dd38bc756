<%@ Page Language="C#" Inherits="ElriFen.License.Management.MessageForm, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- The result of a licence registration. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <asp:Image ID="TitleAreaImage" runat="server" />
  <asp:Literal ID="TitleAreaLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="ErrorMessageLabel" runat="server" Visible="false" ForeColor="Red" />
  <asp:Table ID="SucceedMesageTable" runat="server" Visible="false">
    <asp:TableRow><asp:TableCell><asp:Label ID="SucceedLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="ThanksLabel" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow><asp:TableCell><asp:Label ID="DescriptionLabel" runat="server" /></asp:TableCell></asp:TableRow>
  </asp:Table>
  <asp:Panel ID="DetailPanel" runat="server">
    <asp:Literal ID="DetailLabel" runat="server" />
  </asp:Panel>
  <asp:Button ID="BackButton" runat="server" OnClick="BackButton_Click" />
  <asp:Button ID="CloseButton" runat="server" />
</asp:Content>
