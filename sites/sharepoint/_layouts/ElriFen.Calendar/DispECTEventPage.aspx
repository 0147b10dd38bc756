<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.DispECTEventPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): One external-list event. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPLinkButton ID="EditSPLinkButton" runat="server" Text="Edit" />
  <SharePoint:SPLinkButton ID="DeleteSPLinkButton" runat="server" Text="Delete" OnClick="DeleteSPLinkButton_Click" />
  <SharePoint:EncodedLiteral ID="TitleEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="TitleContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="StartTimeEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="StartTimeContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="EndTimeEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="EndTimeContentEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="AllDayEventEncodedLiteral" runat="server" />
  <SharePoint:EncodedLiteral ID="AllDayEventContentEncodedLiteral" runat="server" />
  <table><tr id="AllDayEventRow" runat="server"><td></td></tr></table>
  <input type="button" id="CloseButton" runat="server" value="Close" onclick="CloseDialog(false, 0)" />
</asp:Content>
