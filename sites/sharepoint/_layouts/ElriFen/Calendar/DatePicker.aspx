<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.Layouts.ElriFen.Calendar.DatePicker, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Date picker of the filter. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:DateTimeControl ID="startTime" runat="server" />
  <table><tr id="endTimeRowTitle" runat="server"><td></td></tr></table>
  <table><tr><td id="endTimeTd" runat="server"></td></tr></table>
  <SharePoint:DateTimeControl ID="endTime" runat="server" />
</asp:Content>
