<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.CalculateActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The calculation step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <asp:RadioButtonList ID="Radios_Type" runat="server">
    <asp:ListItem Text="Numbers" Selected="True" />
    <asp:ListItem Text="Date and time" />
  </asp:RadioButtonList>
  <asp:TextBox ID="FirstNumberTextBox" runat="server" />
  <asp:DropDownList ID="OperatorDropDownList" runat="server">
    <asp:ListItem>+</asp:ListItem><asp:ListItem>-</asp:ListItem><asp:ListItem>*</asp:ListItem><asp:ListItem>/</asp:ListItem>
  </asp:DropDownList>
  <asp:TextBox ID="SecondNumberTextBox" runat="server" />
  <asp:TextBox ID="DateTimeTextBox" runat="server" />
  <asp:TextBox ID="YearTextBox" runat="server" /><asp:TextBox ID="MonthTextBox" runat="server" /><asp:TextBox ID="DayTextBox" runat="server" />
  <asp:TextBox ID="HourTextBox" runat="server" /><asp:TextBox ID="MinutesTextBox" runat="server" /><asp:TextBox ID="SecondTextBox" runat="server" />
</asp:Content>
