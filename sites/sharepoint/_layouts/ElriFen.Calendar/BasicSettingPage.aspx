<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.BasicSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="ColorSettingControl" Src="~/_controltemplates/ElriFen.Calendar/ColorSettingControl.ascx" %>
<%-- Calendar Rollup (009): Basic settings of the web part. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <SharePoint:InputFormSection ID="BasicSettingSection" runat="server" />
  <asp:DropDownList ID="ViewsDropDownList" runat="server" />
  <asp:CheckBox ID="ShowFilterCheckBox" runat="server" />
  <asp:CheckBox ID="ShowPrintCheckBox" runat="server" />
  <asp:CheckBox ID="ShowTooltipCheckBox" runat="server" />
  <asp:CheckBox ID="ExpandAllCheckBox" runat="server" />
  <asp:CheckBox ID="AutoRefreshCheck" runat="server" />
  <asp:TextBox ID="AutoRefreshTime" runat="server" onchange="this.nextElementSibling.value = this.value" />
  <asp:HiddenField ID="AutoRefreshTimeValue" runat="server" />
  <asp:RadioButtonList ID="RBLAgendViewShow" runat="server"><asp:ListItem Value="0">Agenda view by month</asp:ListItem><asp:ListItem Value="1">Agenda view by week</asp:ListItem><asp:ListItem Value="2">Agenda view by day</asp:ListItem></asp:RadioButtonList>
  <CalendarUC:ColorSettingControl ID="ColorSettingControl" runat="server" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClick="CancelButton_Click" CausesValidation="false" />
</asp:Content>
