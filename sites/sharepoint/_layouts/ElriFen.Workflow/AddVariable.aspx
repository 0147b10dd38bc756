<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.AddVariable" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- A workflow variable: name, type and starting value (?workflowID={workflow}&listID={list}[&variableName=]). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Variable</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <asp:TextBox ID="tbName" runat="server" /><div id="divErrorInfo" runat="server" EnableViewState="false"></div>
  <asp:RadioButtonList ID="rblType" runat="server">
    <asp:ListItem Value="Text" Selected="True" /><asp:ListItem Value="MultiLine" /><asp:ListItem Value="Integer" /><asp:ListItem Value="Float" />
    <asp:ListItem Value="DateTime" /><asp:ListItem Value="User" /><asp:ListItem Value="YesOrNo" /><asp:ListItem Value="ListItemID" />
  </asp:RadioButtonList>
  <asp:TextBox ID="tbDefaultValue" runat="server" />
  <asp:TextBox ID="tbMultiple" runat="server" TextMode="MultiLine" />
  <SharePoint:PeopleEditor ID="peUser" runat="server" />
  <asp:RadioButtonList ID="rblDateTime" runat="server">
    <asp:ListItem Value="Blank" Text="Blank" Selected="True" /><asp:ListItem Value="Todaydate" Text="Today" /><asp:ListItem Value="SpecifyDate" Text="This date" />
  </asp:RadioButtonList>
  <asp:Panel ID="divDate" runat="server"><SharePoint:DateTimeControl ID="dtcDate" runat="server" /></asp:Panel>
  <div id="divDateErrorMsg" runat="server" visible="false" EnableViewState="false">Enter a date.</div>
  <asp:DropDownList ID="ddlBoolean" runat="server"><asp:ListItem Value="True" /><asp:ListItem Value="False" /></asp:DropDownList>
  <asp:TextBox ID="tbNumber" runat="server" /><div id="divNumberErrorMsg" runat="server" EnableViewState="false" style="display:none">Enter a number.</div>
  <asp:TextBox ID="tbInteger" runat="server" /><div id="divIntegerErrorMsg" runat="server" EnableViewState="false" style="display:none">Enter a whole number.</div>
  <input type="button" id="btnDelete" runat="server" value="Delete" />
  <asp:Button ID="btnSubmit" runat="server" Text="OK" OnClick="btnOK_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
</form>
</body>
</html>
