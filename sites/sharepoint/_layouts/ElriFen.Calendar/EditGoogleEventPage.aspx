<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.EditGoogleEventPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): New or edited Google event. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:ToolBar ID="ViewAlertPartToolbar" runat="server" />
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
  <asp:CheckBoxList ID="WeeklyMultiDaysCheckBoxList" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="SU">Sunday</asp:ListItem><asp:ListItem Value="MO">Monday</asp:ListItem><asp:ListItem Value="TU">Tuesday</asp:ListItem><asp:ListItem Value="WE">Wednesday</asp:ListItem><asp:ListItem Value="TH">Thursday</asp:ListItem><asp:ListItem Value="FR">Friday</asp:ListItem><asp:ListItem Value="SA">Saturday</asp:ListItem></asp:CheckBoxList>
  <div id="MonthlyPanel" runat="server"></div>
  <div id="YearlyPanel" runat="server"></div>
  <select id="YearlyIntervalSelect" runat="server"><option>1</option><option>2</option><option>3</option><option>4</option><option>5</option><option>6</option><option>7</option><option>8</option><option>9</option><option>10</option></select>
  <ElriFen:DatePicker ID="DateRangeStartDatePicker" runat="server" />
  <ElriFen:DatePicker ID="DateRangeEndDatePicker" runat="server" />
  <asp:RadioButton ID="DateRangeEndType0RadioButton" GroupName="DateRangeEndType" runat="server" Checked="true" />
  <asp:RadioButton ID="DateRangeEndType1RadioButton" GroupName="DateRangeEndType" runat="server" />
  <asp:RadioButton ID="DateRangeEndType2RadioButton" GroupName="DateRangeEndType" runat="server" />
  <input type="text" id="RepeatInstancesTextBox" runat="server" />
  <table id="EventContentTable" runat="server"><tr><td></td></tr></table>
  <input type="button" id="CancelButton" runat="server" value="Cancel" onclick="CloseDialog(false, 0)" />
  <asp:Button ID="SaveButton" runat="server" Text="Save" />
  <asp:RequiredFieldValidator ID="TitleRequiredFieldValidator" runat="server" ControlToValidate="TitleTextBox" />
</asp:Content>
