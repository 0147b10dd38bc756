<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.DispExchangeEventPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): One Exchange event (?ID=&accessorId=). The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPLinkButton ID="EditSPLinkButton" runat="server" Text="Edit" OnClientClick="window.location = EditEventItemUrl; return false;" />
  <SharePoint:SPLinkButton ID="EditSeriesSPLinkButton" runat="server" Text="Edit series" />
  <SharePoint:SPLinkButton ID="DeleteSPLinkButton" runat="server" Text="Delete" OnClick="DeleteSPLinkButton_Click" OnClientClick="return confirm(DeleteEventConfirmText);" />
  <script type="text/javascript">var EditEventItemUrl = '<%= System.Web.HttpUtility.JavaScriptStringEncode(EditEventItemUrl) %>', DeleteEventConfirmText = '<%= System.Web.HttpUtility.JavaScriptStringEncode(DeleteEventConfirmText) %>';</script>
  <SharePoint:EncodedLiteral ID="TitleEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="TitleContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="LocationEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="LocationContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="StartTimeEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="StartTimeContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="EndTimeEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="EndTimeContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="DescriptionEncodedLiteral" runat="server" />
  <div id="DescriptionContentPanel" runat="server"></div>
  <SharePoint:EncodedLiteral ID="AllDayEventEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="AllDayEventContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="RecurrenceEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="RecurrenceContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="ModificationStatusEncodedLiteral" runat="server" />
  <input type="button" id="CloseButton" runat="server" value="Close" onclick="CloseDialog(false, 0)" />
</asp:Content>
