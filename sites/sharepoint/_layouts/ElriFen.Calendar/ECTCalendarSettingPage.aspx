<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.ECTCalendarSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="ColorSettingControl" Src="~/_controltemplates/ElriFen.Calendar/ColorSettingControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="DisplayFieldPickerControl" Src="~/_controltemplates/ElriFen.Calendar/DisplayFieldPickerControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="PermissionSettingControl" Src="~/_controltemplates/ElriFen.Calendar/PermissionSettingControl.ascx" %>
<%-- Calendar Rollup (009): An external content type (BCS) source. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFen:SiteNavigatorControl ID="NavigatorControl" runat="server" />
  <asp:Button ID="BottomOKButton" runat="server" Text="OK" />
  <asp:Button ID="BottomDeleteButton" runat="server" Text="Delete" OnClick="DeleteButton_Click" CausesValidation="false" />
  <asp:Button ID="BottomCancelButton" runat="server" Text="Cancel" OnClick="CancelButton_Click" CausesValidation="false" />
  <SharePoint:InputFormTextBox ID="CalendarNameTextBox" runat="server" />
  <SharePoint:InputFormRequiredFieldValidator ID="CalendarNameRequiredFieldValidator" runat="server" ControlToValidate="CalendarNameTextBox" ValidationGroup="Submit" ErrorMessage="You must specify a value for this required field." />
  <asp:Label ID="ExistNameErrorMessageLabel" runat="server" />
  <asp:CheckBox ID="EnabledCheckBox" runat="server" />
  <asp:CheckBox ID="ReadOnlyCheckBox" runat="server" />
  <CalendarUC:ColorSettingControl ID="ColorSettingControl" runat="server" />
  <SharePoint:InputFormSection ID="DataSourceSection" runat="server" />
  <SharePoint:InputFormControl ID="ExternalContentTypeInputFormControl" runat="server" />
  <SharePoint:EntityPicker ID="ExternalContentTypePicker" runat="server" />
  <SharePoint:InputFormControl ID="IdentifierInputFormControl" runat="server" />
  <asp:DropDownList ID="IdentifierDropDownList" runat="server" />
  <div id="IdentifierPanel" runat="server"></div>
  <div id="ColumnTitlePanel" runat="server"></div>
  <div id="ColumnStartTimePanel" runat="server"></div>
  <div id="ColumnEndTimePanel" runat="server"></div>
  <div id="ColumnAllDayEventPanel" runat="server"></div>
  <asp:DropDownList ID="ColumnTitleDropDownList" runat="server" />
  <asp:DropDownList ID="ColumnStartTimeDropDownList" runat="server" />
  <asp:DropDownList ID="ColumnEndTimeDropDownList" runat="server" />
  <asp:DropDownList ID="ColumnAllDayEventDropDownList" runat="server" />
  <asp:Label ID="IdentifierErrorLabel" runat="server" />
  <asp:Label ID="ColumnTitleErrorMessageLabel" runat="server" />
  <asp:Label ID="ColumnStartTimeErrorMessageLabel" runat="server" />
  <asp:Label ID="ColumnEndTimeErrorMessageLabel" runat="server" />
  <asp:Panel ID="FieldPickerPanel" runat="server" />
  <CalendarUC:DisplayFieldPickerControl ID="FieldPicker" runat="server" />
  <CalendarUC:PermissionSettingControl ID="PermissionSettingControl" runat="server" />
</asp:Content>
