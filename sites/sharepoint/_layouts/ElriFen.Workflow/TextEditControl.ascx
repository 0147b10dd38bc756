<%@ Control Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ElriFen.TextEditControl" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- A text with column and variable tokens: one line (panel1, with the column picker) or rich text (panel2, TinyMCE). --%>
<asp:Panel ID="panel1" runat="server"><wf:ColumnPicker ID="ColumnPicker1" runat="server" /></asp:Panel>
<asp:Panel ID="panel2" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <ElriFen:ColumnPicker ID="spbColumnPicker" runat="server" TargetControlID="txtBody" />
  <asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" CssClass="mce_editable" />
</asp:Panel>
