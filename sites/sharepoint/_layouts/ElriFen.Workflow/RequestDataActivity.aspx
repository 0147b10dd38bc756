<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.RequestDataActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The request-data step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. Whom to ask, the data asked
     for (AddData.aspx) and their variables, and the mail. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <wf:TinyMceEditor ID="TinyMCE" runat="server" />
  <table>
    <tr><td><asp:Label ID="LbCollectFrom" runat="server" Text="Collect data from" /></td><td><wf:RecipientSelector ID="FromSelector" runat="server" /><asp:Label ID="FromRequeired" runat="server" Visible="false" /></td></tr>
    <tr><td><asp:Label ID="LbDatas" runat="server" Text="Data" /></td>
      <td><asp:HiddenField ID="HFUserDatas" runat="server" /><asp:HiddenField ID="HfVariables" runat="server" />
        <SharePoint:EncodedLiteral ID="EncodedLiteral2" runat="server" Text="Name" /> <SharePoint:EncodedLiteral ID="EncodedLiteral3" runat="server" Text="Type" />
        <SharePoint:EncodedLiteral ID="EncodedLiteral4" runat="server" Text="Description" /> <SharePoint:EncodedLiteral ID="EncodedLiteral5" runat="server" Text="Variable" />
        <asp:Label ID="ErrorMapping" runat="server" Visible="false" Text="Add the data to ask for." />
        <asp:Image ID="ImgAddContentType" runat="server" ImageUrl="/_layouts/images/newitem.gif" /><asp:HyperLink ID="LinkAddContentType" runat="server" NavigateUrl="javascript:showFieldDialog()" Text="Add data" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="chbEnableSendEmail" runat="server" /><asp:Label ID="EmailSettingLabel" runat="server" Text="Send an e-mail" /></td></tr>
    <tr><td><asp:Label ID="LbEmailSubject" runat="server" Text="Subject" /></td><td><wf:FieldEditControl ID="EmailSubjectPicker" runat="server" /><asp:Label ID="ErrorRequiredEmailSubject" runat="server" Visible="false" Text="A subject is required." /></td></tr>
    <tr><td><asp:Label ID="LbEmailBody" runat="server" Text="Body" /></td><td><ElriFen:ColumnPicker ID="EmailBodyPicker" runat="server" TargetControlID="TxtEmailBody" /><asp:TextBox ID="TxtEmailBody" runat="server" TextMode="MultiLine" CssClass="mce_editable" /></td></tr>
  </table>
  <SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="" />
</asp:Content>
