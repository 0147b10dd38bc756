<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.SendEmailActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The send-mail step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <table>
    <tr><td>To</td><td><wf:RecipientSelector ID="RecipientSelectorTo" runat="server" /><span id="txtToRequired" runat="server" visible="false">A recipient is required.</span></td></tr>
    <tr><td>CC</td><td><wf:RecipientSelector ID="RecipientSelectorCC" runat="server" /></td></tr>
    <tr><td>Subject</td><td><wf:FieldEditControl ID="fieldEditControlSubject" runat="server" /><span id="txtSubjectRequired" runat="server" visible="false">A subject is required.</span></td></tr>
    <tr><td>Body</td><td><ElriFen:ColumnPicker ID="spbColumnPicker" runat="server" TargetControlID="txtBody" /><asp:DropDownList ID="textddl1" runat="server" /><asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" CssClass="mce_editable" /></td></tr>
  </table>
</asp:Content>
