<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.DelayActivity" %>
<%-- The delay step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table>
    <tr><td>Days</td><td><asp:TextBox ID="DayTextBox" runat="server" /><asp:RangeValidator ID="DayRangeValidator" runat="server" ControlToValidate="DayTextBox" Type="Integer" MinimumValue="0" MaximumValue="365" /><div id="DayDiv" runat="server"></div></td></tr>
    <tr><td>Hours</td><td><asp:TextBox ID="HourTextBox" runat="server" /><asp:RangeValidator ID="HourRangeValidator" runat="server" ControlToValidate="HourTextBox" Type="Integer" MinimumValue="0" MaximumValue="23" /><div id="HourDiv" runat="server"></div></td></tr>
    <tr><td>Minutes</td><td><asp:TextBox ID="MinuteTextBox" runat="server" /><asp:RangeValidator ID="MinuteRangeValidator" runat="server" ControlToValidate="MinuteTextBox" Type="Integer" MinimumValue="0" MaximumValue="59" /><div id="MinuteDiv" runat="server"></div></td></tr>
  </table>
</asp:Content>
