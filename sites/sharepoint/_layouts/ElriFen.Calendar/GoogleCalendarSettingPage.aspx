<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.GoogleCalendarSettingPage, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="ColorSettingControl" Src="~/_controltemplates/ElriFen.Calendar/ColorSettingControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="DisplayFieldPickerControl" Src="~/_controltemplates/ElriFen.Calendar/DisplayFieldPickerControl.ascx" %>
<%@ Register TagPrefix="CalendarUC" TagName="PermissionSettingControl" Src="~/_controltemplates/ElriFen.Calendar/PermissionSettingControl.ascx" %>
<%-- Calendar Rollup (009): A Google Calendar source. The controls its code-behind uses, by ID. --%>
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
  <SharePoint:InputFormControl ID="GoogleAccountInputFormControl" runat="server" />
  <SharePoint:InputFormControl ID="AvailableCalendarInputFormControl" runat="server" />
  <div id="AvailableCalendarPanel" runat="server"></div>
  <asp:DropDownList ID="AvailableCalendarDropDownList" runat="server" />
  <asp:Label ID="AvailableCalendarErrorLabel" runat="server" />
  <asp:Label ID="ServiceAccountLabel" runat="server" />
  <asp:TextBox ID="ServiceAccountTextBox" runat="server" />
  <asp:Label ID="UserAccountLabel" runat="server" />
  <asp:TextBox ID="UserAccountTextBox" runat="server" />
  <asp:Button ID="TestButton" runat="server" />
  <asp:Label ID="TestInfoLabel" runat="server" />
  <asp:Label ID="ExistAccountErrorLabel" runat="server" Text="This calendar is already a source of this rollup." style="display:none" />
  <asp:Panel ID="FieldPickerPanel" runat="server" />
  <CalendarUC:DisplayFieldPickerControl ID="FieldPicker" runat="server" />
  <CalendarUC:PermissionSettingControl ID="PermissionSettingControl" runat="server" />
  <asp:HiddenField ID="PrivateKeyFileHiddenField" runat="server" />
  <%-- The service account's P12 key: uploaded by AJAX Upload to AjaxHandlerPage.aspx, whose reply (the key's JSON) is the
       hidden field the page posts; the key's file name shown. --%>
  <button type="button" id="PrivateKeyUploadButton"><%= UploadFileButtonTitle %></button>
  <span id="PrivateKeyFileTitle"></span>
  <script type="text/javascript">
    (function () {
      var field = document.getElementById('<%= PrivateKeyFileHiddenField.ClientID %>'), title = document.getElementById('PrivateKeyFileTitle');
      if (field.value) title.textContent = JSON.parse(field.value).Title;
      new AjaxUpload('PrivateKeyUploadButton', {
        action: 'AjaxHandlerPage.aspx?action=uploadP12Key',
        name: 'PrivateKeyFile',
        onComplete: function (file, response) {
          field.value = response;
          title.textContent = JSON.parse(response).Title;
        }
      });
    })();
  </script>
</asp:Content>
