<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.CalendarFilterSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Filter conditions users can apply. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:DropDownList ID="ColumnToSelect" runat="server" />
  <asp:DropDownList ID="ColumnOperator" runat="server" />
  <asp:CheckBox ID="ChkDisplayInCalendar" runat="server" />
</asp:Content>
