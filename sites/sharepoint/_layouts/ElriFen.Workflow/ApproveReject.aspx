<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.ApproveReject" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The approval task form: ?List={task list id}&ID={task id}. The approver chooses approve or reject, may comment, and
     submits; the item under approval is shown below. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Approve or reject</title><SharePoint:ScriptLink ID="ScriptLinks" runat="server" /></head>
<body>
<form id="form1" runat="server">
  <div id="panelExpired" runat="server" visible="false"><span id="expried" runat="server">This task has already been answered.</span></div>
  <table id="panelStatus" runat="server">
    <tr><td><span id="status" runat="server">Status</span></td></tr>
  </table>
  <table id="panelApproval" runat="server">
    <tr>
      <td id="approve" runat="server">
        <asp:RadioButton ID="rbApproved" runat="server" GroupName="Outcome" Text="Approve" Checked="true" />
        <asp:RadioButton ID="rbRejected" runat="server" GroupName="Outcome" Text="Reject" />
      </td>
    </tr>
    <tr>
      <td><div id="comment" runat="server">Comment</div><asp:TextBox ID="txtComment" runat="server" TextMode="MultiLine" /></td>
    </tr>
  </table>
  <div id="itemProp" runat="server">Item</div>
  <table><tr><td id="followingProp" runat="server"><asp:Table ID="rptProperties" runat="server" /></td></tr></table>
  <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOK_Click" />
  <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
</form>
</body>
</html>
