<%@ Page Language="C#" Inherits="ElriFen.License.Management.ActivateServer, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="License" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="LicenseManagement" Namespace="ElriFen.License.Management" Assembly="ElriFen" %>
<%@ Register TagPrefix="Web" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- Activates or deactivates the farm's web front ends for a server licence (?featureId=...). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <asp:Literal ID="PageTitleLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Label ID="ServerSelectionDescriptionLabel" runat="server" />
  <ElriFen:GridControl ID="ServerGridControl" runat="server" />
  <asp:Button ID="OkButton" runat="server" />
</asp:Content>
