<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.PrintDialog, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Print view of the calendar. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Panel ID="CalendarPanel" runat="server" />
  <asp:Label ID="DateLable" runat="server" />
  <asp:Panel ID="OutterPanel" runat="server" />
  <Calendar:SPBCalendar ID="Calendar" runat="server" />
  <asp:Panel ID="EventBarPanel" runat="server" />
</asp:Content>
