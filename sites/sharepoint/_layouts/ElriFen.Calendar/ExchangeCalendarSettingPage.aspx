<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.ExchangeCalendarSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="ColorSettingControl" Src="~/_controltemplates/ElriFen.Calendar/ColorSettingControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="DisplayFieldPickerControl" Src="~/_controltemplates/ElriFen.Calendar/DisplayFieldPickerControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="PermissionSettingControl" Src="~/_controltemplates/ElriFen.Calendar/PermissionSettingControl.ascx" %>
<%-- Calendar Rollup (009): An Exchange source. The controls its code-behind uses, by ID. --%>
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
  <SharePoint:InputFormControl ID="ExchangeVersionInputFormControl" runat="server" />
  <asp:DropDownList ID="ExchangeVersionDropDownList" runat="server" />
  <SharePoint:InputFormControl ID="ServiceUrlInputFormControl" runat="server" />
  <SharePoint:InputFormTextBox ID="ServiceUrlTextBox" runat="server" />
  <SharePoint:InputFormControl ID="AuthenticationTypeInputFormControl" runat="server" />
  <asp:Label ID="UserNameLabel" runat="server" />
  <asp:TextBox ID="UserNameTextBox" runat="server" />
  <asp:Label ID="PasswordLabel" runat="server" />
  <asp:TextBox ID="PasswordTextBox" runat="server" />
  <asp:Button ID="TestButton" runat="server" />
  <asp:Label ID="TestInfoLabel" runat="server" />
  <asp:Label ID="ExistServiceUrlLabel" runat="server" />
  <asp:Label ID="ExistAccountErrorLabel" runat="server" Text="This account is already a source of this rollup." style="display:none" />
  <asp:CheckBox ID="UseOauthCheckBox" runat="server" />
  <asp:Label ID="ConsentTips" runat="server" />
  <asp:HyperLink ID="ConsentUrl" runat="server" />
  <asp:TextBox ID="TenantIdTextBox" runat="server" />
  <asp:DropDownList ID="CustomizeColorSettingSection_Column" runat="server" />
  <asp:DropDownList ID="CustomizeColorSettingSection_Value" runat="server" />
  <asp:TextBox ID="CustomizeColorSettingSection_Input" runat="server" />
  <SharePoint:DateTimeControl ID="CustomizeColorSettingSection_DateTime" runat="server" />
  <asp:HiddenField ID="StyleRulesField" runat="server" />
  <SharePoint:InputFormRequiredFieldValidator ID="ServiceUrlRequiredFieldValidator" runat="server" ControlToValidate="ServiceUrlTextBox" ValidationGroup="Submit" ErrorMessage="You must specify a value for this required field." />
  <SharePoint:InputFormRegularExpressionValidator ID="ServiceUrlRegularExpressionValidator" runat="server" ControlToValidate="ServiceUrlTextBox" />
  <SharePoint:InputFormRequiredFieldValidator ID="UserNameRequiredFieldValidator" runat="server" ControlToValidate="UserNameTextBox" ValidationGroup="Submit" ErrorMessage="You must specify a value for this required field." />
  <SharePoint:InputFormRegularExpressionValidator ID="UserNameRegularExpressionValidator" runat="server" ControlToValidate="UserNameTextBox" />
  <SharePoint:InputFormRequiredFieldValidator ID="PasswordRequiredFieldValidator" runat="server" ControlToValidate="PasswordTextBox" ValidationGroup="Submit" ErrorMessage="You must specify a value for this required field." />
  <asp:Panel ID="FieldPickerPanel" runat="server" />
  <CalendarUC:DisplayFieldPickerControl ID="FieldPicker" runat="server" />
  <asp:CheckBoxList ID="AdditionalInfoOptCheckBoxList" runat="server"><asp:ListItem>Location</asp:ListItem><asp:ListItem>Organizer</asp:ListItem></asp:CheckBoxList>
  <CalendarUC:PermissionSettingControl ID="PermissionSettingControl" runat="server" />
</asp:Content>
