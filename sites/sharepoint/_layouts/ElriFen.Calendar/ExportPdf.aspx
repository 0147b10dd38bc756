<%@ Page Language="C#" Inherits="ElriFen.Calendar.ExportPdf, ElriFen" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): PDF export of the calendar, a page of its own (its form formExportPdf). The controls its
     code-behind uses, by ID; the styles and scripts inline, as the page is drawn from its markup with no server behind it. --%>
<html>
<head runat="server">
  <title>Calendar</title>
  <style type="text/css"><%= CurrentPageStyle %></style>
  <script type="text/javascript"><%= CurrentPageJavascript %></script>
</head>
<body style="margin: 0">
  <form id="formExportPdf" runat="server">
    <asp:Panel ID="OutterPanel" runat="server">
      <asp:Panel ID="CalendarPanel" runat="server">
        <asp:Label ID="DateLable" runat="server" />
        <Calendar:SPBCalendar ID="Calendar" runat="server" />
        <asp:Panel ID="EventBarPanel" runat="server" />
      </asp:Panel>
    </asp:Panel>
  </form>
</body>
</html>
