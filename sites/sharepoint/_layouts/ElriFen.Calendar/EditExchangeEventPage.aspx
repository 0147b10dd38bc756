<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.EditExchangeEventPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): New or edited Exchange event. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPLinkButton ID="EditSeriesSPLinkButton" runat="server" Text="Edit series" />
  <SharePoint:SPLinkButton ID="DeleteSPLinkButton" runat="server" Text="Delete" />
  <input type="text" id="TitleTextBox" runat="server" />
  <input type="text" id="LocationTextBox" runat="server" />
  <ElriFen:DatePicker ID="StartDatePicker" runat="server" />
  <ElriFen:DatePicker ID="EndDatePicker" runat="server" />
  <textarea id="DescriptionTextArea" runat="server"></textarea>
  <asp:CheckBox ID="AllDayEventCheckBox" runat="server" />
  <asp:CheckBox ID="RecurrenceCheckBox" runat="server" />
  <asp:Label ID="RecurrenceInfoLabel" runat="server" />
  <table><tr id="StartTimeRow" runat="server"><td></td></tr></table>
  <table><tr id="EndTimeRow" runat="server"><td></td></tr></table>
  <table id="RecurrenceTable" runat="server"><tr><td></td></tr></table>
  <asp:RadioButtonList ID="RecurrenceTypeRadioButtonList" runat="server"><asp:ListItem Value="0" Selected="True">Daily</asp:ListItem><asp:ListItem Value="1">Weekly</asp:ListItem><asp:ListItem Value="2">Monthly</asp:ListItem><asp:ListItem Value="3">Yearly</asp:ListItem></asp:RadioButtonList>
  <div id="DailyPanel" runat="server"></div>
  <input type="text" id="DailyDayFrequencyTextBox" runat="server" />
  <asp:RadioButton ID="DailyType0RadioButton" GroupName="DailyType" runat="server" Checked="true" />
  <asp:RadioButton ID="DailyType1RadioButton" GroupName="DailyType" runat="server" />
  <div id="WeeklyPanel" runat="server"></div>
  <input type="text" id="WeekFrequencyTextBox" runat="server" />
  <asp:CheckBoxList ID="WeeklyMultiDaysCheckBoxList" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="Sunday">Sunday</asp:ListItem><asp:ListItem Value="Monday">Monday</asp:ListItem><asp:ListItem Value="Tuesday">Tuesday</asp:ListItem><asp:ListItem Value="Wednesday">Wednesday</asp:ListItem><asp:ListItem Value="Thursday">Thursday</asp:ListItem><asp:ListItem Value="Friday">Friday</asp:ListItem><asp:ListItem Value="Saturday">Saturday</asp:ListItem></asp:CheckBoxList>
  <div id="MonthlyPanel" runat="server"></div>
  <div id="YearlyPanel" runat="server"></div>
  <ElriFen:DatePicker ID="DateRangeStartDatePicker" runat="server" />
  <ElriFen:DatePicker ID="DateRangeEndDatePicker" runat="server" />
  <asp:RadioButton ID="DateRangeEndType0RadioButton" GroupName="DateRangeEndType" runat="server" Checked="true" />
  <asp:RadioButton ID="DateRangeEndType1RadioButton" GroupName="DateRangeEndType" runat="server" />
  <asp:RadioButton ID="DateRangeEndType2RadioButton" GroupName="DateRangeEndType" runat="server" />
  <input type="text" id="RepeatInstancesTextBox" runat="server" />
  <input type="button" id="CancelButton" runat="server" value="Cancel" onclick="CloseDialog(false, 0)" />
  <asp:Button ID="SaveButton" runat="server" Text="Save" />
  <asp:RequiredFieldValidator ID="TitleRequiredFieldValidator" runat="server" ControlToValidate="TitleTextBox" />
</asp:Content>
