<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ElriFen.Workflow.EditColumnValuePage" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%@ Register TagPrefix="wfe" TagName="TextEditControl" Src="~/_layouts/ElriFen.Workflow/TextEditControl.ascx" %>
<%-- The value a step writes to a column (opened from a FieldEditControl): the column's own form control or a text
     with column and variable tokens. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Column value</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
  <asp:Panel ID="panel1" runat="server"><asp:HiddenField ID="sctl" runat="server" /><asp:LinkButton ID="Button1" runat="server" style="display:none" OnClick="Button1_Click" /></asp:Panel>
  <asp:Panel ID="panel2" runat="server">
    <asp:Label ID="Label_inputType" runat="server" Text="Value" />
    <asp:RadioButtonList ID="RadioButtonList1" runat="server" AutoPostBack="true" />
    <asp:Label ID="TitleLabel" runat="server" />
    <SharePoint:FormField ID="FormField1" runat="server" ControlMode="New" />
    <wfe:TextEditControl ID="TextField1" runat="server" />
  </asp:Panel>
  <asp:Button ID="AssociateWorkflow" runat="server" Text="OK" OnClick="AssociateWorkflow_Click" />
  <asp:Button ID="Cancel" runat="server" Text="Cancel" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel); return false;" />
  <asp:HiddenField ID="ctl_returnvalue" runat="server" /><asp:HiddenField ID="ctl_returntext" runat="server" /><asp:HiddenField ID="ctl_FieldEditValueType" runat="server" />
</form>
</body>
</html>
