<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.SelectDocumentPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Batch Edit (023): the documents to classify (those just uploaded, ?uploadTime=...; or all in the folder,
     ?ClassifyBatchEdit=true|false&RootFolder=...); the chosen IDs are posted as SelectedItems (1|2|3) and go on to
     BatchEdit.aspx, or EditOneByOne.aspx (EditType 2). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><SharePoint:EncodedLiteral ID="SelectDocumentTitle" runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:ScriptLink ID="ScriptLink2" runat="server" Name="SP.js" />
  <table>
    <% foreach (Microsoft.SharePoint.SPListItem item in Items) { %>
    <tr class="<%= GetClassName(item) %>">
      <td><input type="checkbox" name="SelectedItem" value="<%= item.ID %>" onclick="SelectDocument_Collect()" /></td>
      <td><img src="<%= GetIconUrl(item) %>" alt="" /></td>
      <td><%= Microsoft.SharePoint.Utilities.SPHttpUtility.HtmlEncode(item.Name) %></td>
      <td><%= GetFileSize(item) %></td>
    </tr>
    <% } %>
  </table>
  <input type="hidden" name="SelectedItems" id="SelectedItems" />
  <script type="text/javascript">
    function SelectDocument_Collect() {
      var ids = [];
      var boxes = document.getElementsByName('SelectedItem');
      for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) ids.push(boxes[i].value);
      document.getElementById('SelectedItems').value = ids.join('|');
    }
  </script>
  <div id="ChooseEditType" runat="server">
    <asp:RadioButtonList ID="EditType" runat="server">
      <asp:ListItem Value="1" Selected="True">Edit all</asp:ListItem>
      <asp:ListItem Value="2">Edit one by one</asp:ListItem>
    </asp:RadioButtonList>
  </div>
  <asp:Button ID="ButtonNext" runat="server" Text="Next" OnClick="ButtonNext_Click" />
  <asp:Button ID="ButtonCancel" runat="server" Text="Cancel" />
</asp:Content>
