<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PermissionMainControl, ElriFen" %>
<%-- PermissionMainControl in its plainest form: the controls its code uses, by their IDs. --%>
<asp:Label id="EnablePermissionTitleLabel" runat="server" />
<asp:Label id="EnablePermissionDescriptionLabel" runat="server" />
<asp:Label id="EnablePermissionLabel" runat="server" />
<asp:RadioButtonList id="EnablePermissionList" runat="server" />
<tr id="RelativeColummPermissionRowToViewRow" runat="server"></tr>
<asp:Label id="RelativeColummPermissionRowToViewTitleLabel" runat="server" />
<asp:Label id="RelativeColummPermissionRowToViewDescriptionLabel" runat="server" />
<asp:Label id="RelativeColummPermissionRowToViewLabel" runat="server" />
<asp:RadioButtonList id="RelativeColummPermissionToViewRadioButtons" runat="server" />
<asp:RadioButtonList id="FakeRelativeColummPermissionToViewRadioButtons" runat="server" />
<tr id="DefaultViewPermssionRow" runat="server"></tr>
<asp:Label id="DefaultViewPermssionTitleLabel" runat="server" />
<asp:Label id="DefaultViewPermssionDescriptionLabel" runat="server" />
<asp:Label id="DefaultViewPermssionLabel" runat="server" />
<asp:RadioButtonList id="DefaultViewPermssionRadioButtons" runat="server" />
<asp:RadioButtonList id="FakeDefaultViewPermssionRadioButtons" runat="server" />
<td id="PermissionPartsCell" runat="server"></td>
<asp:Label id="PermissionPartTitleLabel" runat="server" />
<asp:Label id="PermissionPartDescriptionLabel" runat="server" />
<asp:Table id="PermissionPartsTable" runat="server" />
<asp:TableHeaderCell id="EditPartHeaderCell" runat="server" />
<asp:TableHeaderCell id="DeletePartHeaderCell" runat="server" />
<asp:TableHeaderCell id="EnablePartHeaderCell" runat="server" />
<asp:TableHeaderCell id="PartStateHeaderCell" runat="server" />
<tr id="AddItemPermissionRow" runat="server"></tr>
<tr id="AddFormPermissionRow" runat="server"></tr>
<tr id="AddViewPermissionRow" runat="server"></tr>
<tr id="EditViewPermissionRedirectPageSettingRow" runat="server"></tr>
<tr id="CopyPermissionRow" runat="server"></tr>
<asp:LinkButton id="AddItemPermissionButton" runat="server" OnClick="AddPermissionButton_Click" />
<asp:LinkButton id="AddFormPermissionButton" runat="server" OnClick="AddPermissionButton_Click" />
<asp:LinkButton id="AddViewPermissionButton" runat="server" OnClick="AddPermissionButton_Click" />
<asp:LinkButton id="EditViewPermissionRedirectPageSettingButton" runat="server" OnClick="EditViewPermissionRedirectPageSettingButton_Click" />
<asp:LinkButton id="CopyPermissionButton" runat="server" />
<td id="DataMigrationCell" runat="server"></td>
<asp:Label id="DataMigrationTitleLabel" runat="server" />
<asp:Label id="DataMigrationDescriptionLabel" runat="server" />
<asp:Button id="ImportButton" runat="server" />
<input type="button" id="ExportButton" runat="server" />
<asp:HiddenField id="ExportDataHiddenField" runat="server" />
<asp:HiddenField id="FileNameHiddenField" runat="server" />
<asp:HiddenField id="ImportDataHiddenField" runat="server" />
<asp:Panel id="AssignPermissionTitlePanel" runat="server" />
<asp:Panel id="AssignPermissionPanel" runat="server" />
<asp:Label id="AssignPermissionTitleLabel" runat="server" />
<asp:Label id="AssignPermissionDescriptionLabel" runat="server" />
<asp:CheckBox id="AssignPermissionCheckBox" runat="server" />
<asp:Label id="LicenseTitleLabel" runat="server" />
<asp:Label id="LicenseDescriptionLabel" runat="server" />
<asp:Label id="WarningLabel" runat="server" />
<asp:HyperLink id="LicenseLink" runat="server" />
<asp:Panel id="DisplayContentPanel" runat="server" />
