<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.ListTransfer.Pages.CopyItem, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="ElriFenWeb" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ListTransfer" Namespace="ElriFen.ListTransfer.WebControls" Assembly="ElriFen" %>
<%-- List Transfer's copy and move dialog (?List={list}&RootFolder=&ids=1|2&op=copy|move): the target (by tree or by
     URL), the column mapping (automatic, or manual through the posted field columnmappingresult: "source target ..."),
     what to keep; its script is CopyItem.js; Copy starts the transfer in the background and goes to Progress.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFenWeb:ClientObjectRegister ID="ClientScriptRegister" runat="server" />
  <script type="text/javascript" src="/_layouts/15/ElriFen.ListTransfer/CopyItem.js"></script>
  <asp:HiddenField ID="ProgressIdControl" runat="server" />
  <input type="hidden" id="SelectTargetType" runat="server" />
  <input type="hidden" id="CopyTargetUrl" runat="server" />
  <table class="ms-propertysheet" width="100%">
    <SharePoint:InputFormSection ID="TargetSection" runat="server" />
    <tr><td colspan="2">
      <asp:Label ID="TargetLabel1" runat="server" />
      <a id="TargetTypeTree" runat="server" href="#"></a> | <a id="TargetTypeUrl" runat="server" href="#"></a>
      <div id="SelectTarget_Tree" runat="server"><ListTransfer:SiteTreeControl ID="SPBTreeControl" runat="server" /></div>
      <div id="SelectTarget_Url" runat="server">
        <input type="text" id="TargetUrl" runat="server" />
        <input type="button" id="TargetUrlCheck" runat="server" />
        <span id="TargetUrlError" runat="server"></span>
        <asp:Label ID="LableEmptyTargetUrl" runat="server" />
      </div>
      <asp:CheckBox ID="TargetDefaultLocation" runat="server" />
      <asp:CheckBox ID="TargetOverwrite" runat="server" />
    </td></tr>
    <SharePoint:InputFormSection ID="ColumnMapSection" runat="server" />
    <tr><td colspan="2">
      <asp:RadioButton ID="ColumnMapAuto" runat="server" GroupName="ColumnMap" Checked="true" />
      <asp:RadioButton ID="ColumnMapManually" runat="server" GroupName="ColumnMap" />
      <table id="SPBColumnMappingTable" style="display:none">
        <tr><th><SharePoint:EncodedLiteral ID="EncodedLiteralSourceColumn" runat="server" /></th>
          <th><SharePoint:EncodedLiteral ID="EncodedLiteralTargetColumn" runat="server" /></th></tr>
      </table>
    </td></tr>
    <SharePoint:InputFormSection ID="PreserveInfoSection" runat="server" />
    <tr><td colspan="2">
      <asp:CheckBox ID="PreserveInfoItemPermission" runat="server" />
      <asp:CheckBox ID="PreserveInfoVersion" runat="server" />
      <asp:CheckBox ID="PreserveInfoMetaData" runat="server" />
      <asp:CheckBox ID="PreserveInfoAttach" runat="server" />
    </td></tr>
  </table>
  <asp:Button ID="ButtonCopy" runat="server" OnClick="ButtonCopy_Click" />
  <asp:Button ID="ButtonCancel" runat="server" OnClientClick="window.history.back(); return false;" />
</asp:Content>
