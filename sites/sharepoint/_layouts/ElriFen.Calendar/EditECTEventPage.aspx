<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.EditECTEventPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): New or edited external-list event. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPLinkButton ID="DeleteSPLinkButton" runat="server" Text="Delete" />
  <SharePoint:SPLinkButton ID="EditSeriesSPLinkButton" runat="server" Text="Edit series" Visible="false" />
  <asp:RequiredFieldValidator ID="TitleRequiredFieldValidator" runat="server" ControlToValidate="TitleTextBox" />
  <input type="button" id="CancelButton" runat="server" value="Cancel" onclick="CloseDialog(false, 0)" />
  <ElriFen:DatePicker ID="EndDatePicker" runat="server" />
  <input type="text" id="LocationTextBox" runat="server" />
  <textarea id="DescriptionTextArea" runat="server"></textarea>
  <table><tr id="AllDayEventRow" runat="server"><td></td></tr></table>
  <asp:CheckBox ID="AllDayEventCheckBox" runat="server" />
  <table><tr id="EndTimeRow" runat="server"><td></td></tr></table>
  <ElriFen:DatePicker ID="StartDatePicker" runat="server" />
  <table><tr id="StartTimeRow" runat="server"><td></td></tr></table>
  <asp:Button ID="SaveButton" runat="server" Text="Save" />
  <input type="text" id="TitleTextBox" runat="server" />
</asp:Content>
