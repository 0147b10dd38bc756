<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.DataSourceSelectionPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Pick the kind of a new data source. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <SharePoint:EncodedLiteral ID="TitleEncodedLiteral" runat="server" />
  <p><a id="SPListCalendarImgLink" runat="server"><img id="SPListCalendarImg" runat="server" /></a>
  <a id="SPListCalendarLink" runat="server"><SharePoint:EncodedLiteral ID="SPListCalendarLinkEncodedLiteral" runat="server" Text="SharePoint list calendar" /></a>
  <SharePoint:EncodedLiteral ID="SPListCalendarDescEncodedLiteral" runat="server" /></p>
  <p><a id="ExchangeCalendarImgLink" runat="server"><img id="ExchangeCalendarImg" runat="server" /></a>
  <a id="ExchangeCalendarLink" runat="server"><SharePoint:EncodedLiteral ID="ExchangeCalendarLinkEncodedLiteral" runat="server" Text="Exchange calendar" /></a>
  <SharePoint:EncodedLiteral ID="ExchangeCalendarDescEncodedLiteral" runat="server" /></p>
  <p><a id="GoogleCalendarImgLink" runat="server"><img id="GoogleCalendarImg" runat="server" /></a>
  <a id="GoogleCalendarLink" runat="server"><SharePoint:EncodedLiteral ID="GoogleCalendarLinkEncodedLiteral" runat="server" Text="Google calendar" /></a>
  <SharePoint:EncodedLiteral ID="GoogleCalendarDescEncodedLiteral" runat="server" /></p>
  <p><a id="ExternalListCalendarImgLink" runat="server"><img id="ExternalListCalendarImg" runat="server" /></a>
  <a id="ExternalListCalendarLink" runat="server"><SharePoint:EncodedLiteral ID="ExternalListCalendarLinkEncodedLiteral" runat="server" Text="External list calendar" /></a>
  <SharePoint:EncodedLiteral ID="ExternalListCalendarDescEncodedLiteral" runat="server" /></p>
</asp:Content>
