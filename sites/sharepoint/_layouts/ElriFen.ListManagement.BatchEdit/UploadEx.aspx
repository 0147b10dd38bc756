<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.UploadEx" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): the upload page that replaces SharePoint's (?List={id}&RootFolder=...): the file (InputFile) is
     added to the library, then the page goes on to SelectActionPage.aspx with the time the upload began. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Upload Document" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
  <img id="Img1" runat="server" src="/_layouts/images/blank.gif" alt="" />
  <asp:HyperLink ID="ListTitle" runat="server" /> <SharePoint:EncodedLiteral ID="EncodedLiteral6" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:ScriptLink ID="ScriptLink1" runat="server" Name="SP.js" />
  <asp:PlaceHolder ID="SingleItemSection" runat="server">
    <input type="file" id="InputFile" runat="server" />
    <SharePoint:InputFormRequiredFieldValidator ID="InputFormRequiredFieldValidator1" runat="server" ControlToValidate="InputFile" Enabled="false" />
    <asp:CustomValidator ID="CustomValidator1" runat="server" Enabled="false" />
    <asp:CheckBox ID="OverwriteSingle" runat="server" Checked="true" />
    <asp:HyperLink ID="UploadMultipleLink" runat="server" />
  </asp:PlaceHolder>
  <asp:PlaceHolder ID="MultipleItemSection" runat="server" Visible="false">
    <asp:CheckBox ID="OverwriteMultiple" runat="server" />
    <asp:PlaceHolder ID="MultipleUploadWarning" runat="server" Visible="false" />
  </asp:PlaceHolder>
  <asp:HyperLink ID="OpenWithExplorerLink" runat="server" Visible="false" />
  <SharePoint:InputFormSection ID="LocationPickerSectionMultiple" runat="server" />
  <input type="hidden" id="uploadLocation" runat="server" />
  <input type="hidden" id="uploadLocationMultiple" runat="server" />
  <asp:PlaceHolder ID="VersionCommentSection" runat="server" />
  <asp:Literal ID="Destination" runat="server" />
  <asp:Literal ID="PostURL" runat="server" Visible="false" />
  <asp:Literal ID="ConfirmationURL" runat="server" Visible="false" />
  <script type="text/javascript">
    // With the folder picker (UploadEx.aspx.cs registers it on submit): the folder chosen under the library's root
    // (uplocid's box, filled with folderPath) is where the file goes.
    function updateDestination() {
      document.getElementById('<%= uploadLocation.ClientID %>').value = document.getElementById(uplocid).value;
    }
  </script>
  <input type="submit" id="btnOK" runat="server" value="OK" onserverclick="OnSubmit" />
</asp:Content>
