<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.Html5Upload" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): the browser's multi-file upload into the library (?List={id}&RootFolder=...); the files are sent
     by the page's script, and OK goes on to SelectActionPage.aspx with the time the upload began. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="EncodedLiteral1" runat="server" Text="Upload documents" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:ScriptLink ID="ScriptLink2" runat="server" Name="SP.js" />
  <SharePoint:ScriptLink ID="ScriptLink11" runat="server" Name="SP.Runtime.js" />
  <SharePoint:EncodedLiteral ID="EncodedLiteral2" runat="server" />
  <input type="file" multiple="multiple" />
  <asp:CheckBox ID="Overwrite" runat="server" Checked="true" />
  <SharePoint:InputFormSection ID="LocationPickerSectionMultiple" runat="server" />
  <asp:Literal ID="TargetLocationDesc" runat="server" />
  <SharePoint:InputFormTextBox ID="Folderpath" runat="server" />
  <asp:Button ID="Locationpicker" runat="server" OnClientClick="return false;" />
  <asp:HiddenField ID="UpdateTime" runat="server" />
  <input type="button" id="btnOK" runat="server" value="OK" onserverclick="OnSubmit" />
  <input type="button" id="btnCancel" runat="server" value="Cancel" onclick="window.frameElement.cancelPopUp();" />
</asp:Content>
