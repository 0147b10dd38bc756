<%@ Control Language="C#" %>
<%-- Calendar Rollup (009): the monthly part of the Exchange and Google event pages' recurrence section (loaded by
     name with the UI language: MonthlyPanel.{en,ja,de,zh}.ascx). Week values are DayOfTheWeekIndex numbers in its order,
     day values DayOfTheWeek names. --%>
<div><asp:RadioButton ID="MonthlyType0RadioButton" GroupName="MonthlyType" runat="server" Checked="true" /> Day
  <input type="text" id="MonthDayTextBox" runat="server" size="2" /> of every <input type="text" id="MonthFrequencyTextBox" runat="server" size="2" /> month(s)</div>
<div><asp:RadioButton ID="MonthlyType1RadioButton" GroupName="MonthlyType" runat="server" /> The
  <asp:DropDownList ID="MonthlyByDayWeekOfMonthSelect" runat="server"><asp:ListItem Value="0">first</asp:ListItem><asp:ListItem Value="1">second</asp:ListItem><asp:ListItem Value="2">third</asp:ListItem><asp:ListItem Value="3">fourth</asp:ListItem><asp:ListItem Value="4">last</asp:ListItem></asp:DropDownList>
  <asp:DropDownList ID="MonthlyByDayDaySelect" runat="server"><asp:ListItem Value="Day">day</asp:ListItem><asp:ListItem Value="Weekday">weekday</asp:ListItem><asp:ListItem Value="WeekendDay">weekend day</asp:ListItem><asp:ListItem Value="Sunday">Sunday</asp:ListItem><asp:ListItem Value="Monday">Monday</asp:ListItem><asp:ListItem Value="Tuesday">Tuesday</asp:ListItem><asp:ListItem Value="Wednesday">Wednesday</asp:ListItem><asp:ListItem Value="Thursday">Thursday</asp:ListItem><asp:ListItem Value="Friday">Friday</asp:ListItem><asp:ListItem Value="Saturday">Saturday</asp:ListItem></asp:DropDownList>
  of every <input type="text" id="MonthlyByDayMonthFrequencyTextBox" runat="server" size="2" /> month(s)</div>
