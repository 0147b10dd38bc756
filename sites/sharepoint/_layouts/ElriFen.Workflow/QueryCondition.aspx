<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.MatchCondition" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- One list of the query-data step's chain and the condition its items meet (opened from QueryDataActivity.aspx). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Query condition</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <asp:Label ID="LbMatchType" runat="server" Text="Match" />
  <asp:DropDownList ID="DDLMatchType" runat="server"><asp:ListItem Value="0" /><asp:ListItem Value="1" /></asp:DropDownList>
  <asp:Label ID="LbOtherListTitle" runat="server" />
  <asp:Literal ID="ConditionSelTitle" runat="server" />
  <asp:HiddenField ID="returnWebId" runat="server" /><asp:HiddenField ID="returnListId" runat="server" />
  <asp:Label ID="LbDescription" runat="server" />
  <asp:Label ID="LbConditionCategory" runat="server" Text="Condition" />
  <asp:HiddenField ID="HFDataLoaded" runat="server" />
  <asp:RadioButtonList ID="RBLCategory" runat="server"><asp:ListItem Text="Basic" Selected="True" /><asp:ListItem Text="Advanced" /></asp:RadioButtonList>
  <ElriFen:BasicConditionEditor ID="BasicConditionEditor" runat="server" />
  <ElriFen:AdvancedConditionEditor ID="AdvancedControl" runat="server" />
  <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.cancel); return false;" />
</form>
</body>
</html>
