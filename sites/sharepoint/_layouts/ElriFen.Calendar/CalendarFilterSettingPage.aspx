<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.CalendarFilterSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Filter conditions users can apply. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <h3><%= ResourceAddFilter %></h3>
  <div id="columnParam">
    <%= ResourceSelectColumn %> <asp:DropDownList ID="ColumnToSelect" runat="server" />
    <%= ResourceCondition %> <asp:DropDownList ID="ColumnOperator" runat="server" />
    <span id="inputControls"><input type="text" id="filterValue" /></span>
    <input type="button" id="btnAdd" value="<%= ResourceAddCondition %>" />
    <span id="filterMessage" class="ms-formvalidation"></span>
  </div>
  <h3><%= ResourceCurrentFilter %></h3>
  <table id="filterConditions"></table>
  <asp:CheckBox ID="ChkDisplayInCalendar" runat="server" />
  <div>
    <input type="button" id="btnApply" value="<%= ResourceApply %>" />
    <input type="button" id="btnCancel" value="<%= ResourceCancel %>" />
  </div>
</asp:Content>
