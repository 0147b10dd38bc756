<%@ Control Language="C#" Inherits="ElriFen.ListManagement.AutoComplete.TemplateControls.AutoCompleteListSetting" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ListManagement" Assembly="ElriFen" Namespace="ElriFen.ListManagement.Core.License" %>
<%-- Batch Edit (023): the text columns of a list whose forms get the auto-complete (AutoCompleteSettings.aspx). --%>
<ListManagement:LicenseControl ID="LicenseStatusControl" runat="server" />
<SharePoint:InputFormSection ID="TextFieldSettingSection" runat="server" />
<asp:CheckBox ID="SelectAllCkb" runat="server" />
<asp:CheckBoxList ID="TextFieldCkbList" runat="server" />
<asp:Button ID="SaveButton" runat="server" OnClick="SaveButton_Click" />
<asp:Button ID="CancelButton" runat="server" />
