<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.EditOneByOne" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the one-by-one edit of documents (?List={id}&items=1|2|3&folders=&ID=2): the document on screen
     is saved (and checked in when CheckIn is ticked), then the page goes on to the next one. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="labFormTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><asp:Label ID="labPageTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server"><script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"></script></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:SPRibbon ID="Ribbon" runat="server" />
  <SharePoint:CssRegistration ID="CssRegistration1" runat="server" Name="forms.css" />
  <SharePoint:ScriptLink ID="ScriptLink1" runat="server" Name="SP.js" />
  <SharePoint:ScriptLink ID="ScriptLink2" runat="server" Name="SP.Runtime.js" />
  <SharePoint:ScriptLink ID="ScriptLink11" runat="server" Name="SP.Ribbon.js" />
  <BatchEdit:EditOneByOneForm ID="PropertyEditForm" runat="server" TemplateName="PRIBENIX_LM_BathEdit_OneByOne_Template" />
  <table>
    <tr id="CheckInSection" runat="server"><td><asp:Literal ID="CheckInDes" runat="server" /><asp:CheckBox ID="CheckIn" runat="server" /></td></tr>
    <tr id="VersionSection" runat="server"><td><asp:Literal ID="Literal1" runat="server" /><asp:Literal ID="Literal5" runat="server" />
      <asp:RadioButtonList ID="CheckInTypeRadioButtonList" runat="server">
        <asp:ListItem Value="MinorCheckIn" Selected="True" />
        <asp:ListItem Value="MajorCheckIn" />
        <asp:ListItem Value="OverwriteCheckIn" />
      </asp:RadioButtonList></td></tr>
    <tr id="SwitchRadioSection" runat="server"><td><asp:Literal ID="Literal2" runat="server" /><asp:Literal ID="Literal4" runat="server" />
      <asp:RadioButtonList ID="CheckOutSwitchRadioButtonList" runat="server">
        <asp:ListItem>Yes</asp:ListItem>
        <asp:ListItem Selected="True">No</asp:ListItem>
      </asp:RadioButtonList></td></tr>
    <tr id="CheckInCommentSection" runat="server"><td><asp:Literal ID="Literal3" runat="server" /><asp:Literal ID="Literal6" runat="server" /><asp:TextBox ID="CheckInComment" runat="server" TextMode="MultiLine" /></td></tr>
    <tr id="CheckInErrorSection" runat="server"><td><asp:Literal ID="CheckInErrorMessage" runat="server" /></td></tr>
  </table>
  <asp:Label ID="Message" runat="server" />
  <SharePoint:FormDigest runat="server" />
  <asp:Button ID="ImagePrev" runat="server" Text="Previous" OnClick="Prev_Click" />
  <asp:Label ID="TotalCount" runat="server" />
  <asp:Button ID="ImageNext" runat="server" Text="Next" OnClick="Next_Click" />
  <asp:Button ID="OKButton" runat="server" Text="Save and next" OnClick="OKButton_Click" />
  <asp:Button ID="CancelButton" runat="server" Text="Cancel" OnClientClick="window.frameElement.cancelPopUp(); return false;" />
</asp:Content>
