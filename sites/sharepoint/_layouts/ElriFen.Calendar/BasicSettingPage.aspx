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
  <asp:TextBox ID="AutoRefreshTime" runat="server" />
  <asp:HiddenField ID="AutoRefreshTimeValue" runat="server" />
  <asp:RadioButtonList ID="RBLAgendViewShow" runat="server" />
  <CalendarUC:ColorSettingControl ID="ColorSettingControl" runat="server" />
</asp:Content>
