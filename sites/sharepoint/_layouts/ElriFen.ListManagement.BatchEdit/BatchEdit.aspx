<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.BatchEdit" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the edit of many items at once (?List={id}&items=1|2|3&folders=4|5, or ClassifyAll=true with
     RootFolder for the whole folder): the columns ticked on the form are written to every item, optionally with a check-in;
     the run goes on in ProgressPage.aspx. Its class is BatchEdit, in Layouts/BatchEdit.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= labFormTitle %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server"><script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"></script></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPRibbon ID="Ribbon" runat="server" />
  <SharePoint:CssRegistration ID="CssRegistration1" runat="server" Name="forms.css" />
  <SharePoint:ScriptLink ID="ScriptLink1" runat="server" Name="SP.js" />
  <SharePoint:ScriptLink ID="ScriptLink2" runat="server" Name="SP.Runtime.js" />
  <SharePoint:ScriptLink ID="ScriptLink11" runat="server" Name="SP.Ribbon.js" />
  <asp:HiddenField ID="hfManualFields" runat="server" />
  <asp:HiddenField ID="hfAppendOnFields" runat="server" />
  <asp:HiddenField ID="hfMappedFields" runat="server" />
  <div id="divStep1" runat="server">
    <BatchEdit:BatchEditForm ID="PropertyEditForm" runat="server" TemplateName="SPB_LM_BatchEdit_Template" ControlMode="Edit" />
  </div>
  <table>
    <tr><td><asp:Literal ID="CheckInDes" runat="server" /><input type="checkbox" id="CheckIn" runat="server" /><asp:Literal ID="CBIsCheckInInfor" runat="server" /></td></tr>
    <tr id="checkin1" runat="server"><td><asp:Literal ID="Literal1" runat="server" /><asp:Literal ID="Literal5" runat="server" />
      <asp:RadioButtonList ID="CheckInTypeRadioButtonList" runat="server">
        <asp:ListItem Value="MinorCheckIn" Selected="True" />
        <asp:ListItem Value="MajorCheckIn" />
        <asp:ListItem Value="OverwriteCheckIn" />
      </asp:RadioButtonList></td></tr>
    <tr id="checkin2" runat="server"><td><asp:Literal ID="Literal2" runat="server" /><asp:Literal ID="Literal4" runat="server" />
      <asp:RadioButtonList ID="CheckOutSwitchRadioButtonList" runat="server">
        <asp:ListItem>Yes</asp:ListItem>
        <asp:ListItem Selected="True">No</asp:ListItem>
      </asp:RadioButtonList></td></tr>
    <tr id="checkin3" runat="server"><td><asp:Literal ID="Literal3" runat="server" /><asp:Literal ID="Literal6" runat="server" /><asp:TextBox ID="CheckInComment" runat="server" TextMode="MultiLine" /></td></tr>
  </table>
  <asp:Label ID="Message" runat="server" />
  <SharePoint:FormDigest runat="server" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClientClick="window.frameElement.cancelPopUp(); return false;" />
</asp:Content>
