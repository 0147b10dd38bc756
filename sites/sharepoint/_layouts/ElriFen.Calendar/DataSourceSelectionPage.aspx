<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.DataSourceSelectionPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Pick the kind of a new data source. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <SharePoint:EncodedLiteral ID="TitleEncodedLiteral" runat="server" />
  <a id="SPListCalendarImgLink" runat="server"></a>
  <img id="SPListCalendarImg" runat="server" />
  <a id="SPListCalendarLink" runat="server"></a>
  <SharePoint:EncodedLiteral ID="SPListCalendarLinkEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="SPListCalendarDescEncodedLiteral" runat="server" />
  <a id="ExchangeCalendarImgLink" runat="server"></a>
  <img id="ExchangeCalendarImg" runat="server" />
  <a id="ExchangeCalendarLink" runat="server"></a>
  <SharePoint:EncodedLiteral ID="ExchangeCalendarLinkEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="ExchangeCalendarDescEncodedLiteral" runat="server" />
  <a id="GoogleCalendarImgLink" runat="server"></a>
  <img id="GoogleCalendarImg" runat="server" />
  <a id="GoogleCalendarLink" runat="server"></a>
  <SharePoint:EncodedLiteral ID="GoogleCalendarLinkEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="GoogleCalendarDescEncodedLiteral" runat="server" />
  <a id="ExternalListCalendarImgLink" runat="server"></a>
  <img id="ExternalListCalendarImg" runat="server" />
  <a id="ExternalListCalendarLink" runat="server"></a>
  <SharePoint:EncodedLiteral ID="ExternalListCalendarLinkEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="ExternalListCalendarDescEncodedLiteral" runat="server" />
</asp:Content>
