<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.PermissionSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Who may manage the web part. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <SharePoint:InputFormSection ID="PermissionSection" runat="server" />
  <SharePoint:InputFormControl ID="PermissionInputFormControl" runat="server" />
  <asp:RadioButtonList ID="PermissionTypeRadioButtonList" runat="server" />
  <SharePoint:PeopleEditor ID="PermissionPeopleEditor" runat="server" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClick="CancelButton_Click" CausesValidation="false" />
</asp:Content>
