<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.ApprovalActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%-- The approval step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table>
    <tr><td>Approvers</td><td><wf:RecipientSelector ID="RecipientSelectorApprovers" runat="server" /><span id="txtApproversRequired" runat="server" visible="false">An approver is required.</span></td></tr>
    <tr><td>Task name</td><td><asp:TextBox ID="txtTaskName" runat="server" /></td></tr>
    <tr><td>Approval option</td><td><asp:RadioButtonList ID="rblApprovalOption" runat="server">
      <asp:ListItem Value="AllMustApprove" Text="All must approve" /><asp:ListItem Value="FirstResponseApplies" Text="First response applies" />
    </asp:RadioButtonList></td></tr>
    <tr><td>Expected duration (days)</td><td><asp:TextBox ID="DurationDayTextBox" runat="server" /><span id="DurationDayError" runat="server" visible="false">A whole number of days is required.</span></td></tr>
    <tr><td>Send e-mail</td><td><asp:CheckBox ID="chkEnableSendEmail" runat="server" /></td></tr>
    <tr><td>CC</td><td><wf:RecipientSelector ID="RecipientSelectorCC" runat="server" /></td></tr>
    <tr><td>Subject</td><td><wf:FieldEditControl ID="fieldEditControlSubject" runat="server" /><span id="txtSubjectRequired" runat="server" visible="false">A subject is required.</span></td></tr>
    <tr><td>Body</td><td><asp:TextBox ID="txtBody" runat="server" TextMode="MultiLine" /></td></tr>
  </table>
</asp:Content>
