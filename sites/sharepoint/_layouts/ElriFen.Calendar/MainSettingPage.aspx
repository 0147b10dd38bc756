<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.MainSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Calendar Rollup settings: the list of data sources (?crollupId=&crollupUrl=). The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <asp:Label ID="WebPartNameLabel" runat="server" />
  <asp:HyperLink ID="WebPartAddressHyperLink" runat="server" />
  <asp:Label ID="WebPartDescriptionLabel" runat="server" />
  <asp:HyperLink ID="BasicSettingHyperLink" runat="server" Text="Basic settings" />
  <asp:HyperLink ID="PermissionSettingHyperLink" runat="server" Text="Permission settings" />
  <SharePoint:MenuTemplate ID="ManageCalendarMenuTemplate" runat="server">
    <SharePoint:MenuItemTemplate ID="EditMenuItem" Text="Edit" runat="server" />
    <SharePoint:MenuItemTemplate ID="DeleteMenuItem" Text="Delete" runat="server" />
    <SharePoint:MenuItemTemplate ID="ActivateMenuItem" Text="Activate" runat="server" />
    <SharePoint:MenuItemTemplate ID="DeactivateMenuItem" Text="Deactivate" runat="server" />
  </SharePoint:MenuTemplate>
  <SharePoint:SPGridView ID="CalendarAccessorSPGridView" runat="server" />
  <asp:Label ID="NoAccessorDescLabel" runat="server" />
  <asp:HyperLink ID="AddDataSourceHyperLink" runat="server" Text="Add data source" />
</asp:Content>
