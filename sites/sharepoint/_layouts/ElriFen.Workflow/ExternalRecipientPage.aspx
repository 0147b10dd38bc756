<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.ExternalRecipientPage" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- Recipients from a person column of another list's items that meet a condition (opened from RecipientPickerPage.aspx). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Recipients from another list</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <div id="WebPanel" runat="server"><asp:Label ID="WebLabel" runat="server" Text="Site" /><asp:DropDownList ID="SiteDropDownList" runat="server" /></div>
  <div id="ListPanel" runat="server"><asp:Label ID="ListLabel" runat="server" Text="List" /><asp:DropDownList ID="ListDropDownList" runat="server" /></div>
  <asp:Panel ID="plListBeInUsedError" runat="server" Visible="false">This list is already used.</asp:Panel>
  <asp:Panel ID="plSelectColumns" runat="server"><asp:Label ID="PersonColumnLabel" runat="server" Text="Person columns" /><div id="ColumnPanel" runat="server"><asp:CheckBoxList ID="ColumnCheckBoxList" runat="server" /></div></asp:Panel>
  <asp:Label ID="ConditionCategoryLabel" runat="server" Text="Condition" />
  <asp:RadioButtonList ID="ConditionCategoryRadioButtonList" runat="server"><asp:ListItem Value="basic" Text="Basic" Selected="True" /><asp:ListItem Value="advanced" Text="Advanced" /></asp:RadioButtonList>
  <asp:Panel ID="BasicConditionPanel" runat="server"><ElriFen:BasicConditionEditor ID="ConditionDesigner" runat="server" /></asp:Panel>
  <asp:Panel ID="AdvancedConditionPanel" runat="server"><ElriFen:AdvancedConditionEditor ID="AdvancedConditionControl" runat="server" /></asp:Panel>
  <asp:Button ID="OKButton" runat="server" Text="OK" />
  <asp:Button ID="DeleteButton" runat="server" Text="Delete" />
  <input type="button" id="CancelButton" runat="server" value="Cancel" onclick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel);" />
  <input type="hidden" id="ExternalColumnControlClientIDHtmlInputHidden" runat="server" />
  <input type="hidden" id="ExternalColumnDialogClientIDHtmlInputHidden" runat="server" />
  <asp:HiddenField ID="CanSetAgain" runat="server" />
</form>
</body>
</html>
