<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.ListTransfer.Layouts.SelectPicture, ElriFen" %>
<%@ Register TagPrefix="ElriFenWeb" Namespace="ElriFen.Web.UI.WebControls" Assembly="ElriFen" %>
<%-- List Transfer's item picker (?List=&View=&RootFolder=&page=&op=): a page of the view's items with a check box
     each (the checked IDs are posted as SelectedItems, "1|2"); Next passes the chosen IDs to CopyItem.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <ElriFenWeb:ClientObjectRegister ID="ClientScriptRegister" runat="server" />
  <p><%= SelectItemDec %></p>
  <% if (!IsRootFolder) { %><a href="<%= PrevFolderUrl %>">..</a><% } %>
  <table class="ms-listviewtable">
    <tr><th></th><% foreach (string name in ItemsCollection.DisplayFieldNames) { %><th><%= HttpUtility.HtmlEncode(name) %></th><% } %></tr>
    <% foreach (ElriFen.ListTransfer.Data.ViewItem item in ItemsCollection.Items) { %>
    <tr>
      <td><input type="checkbox" name="SelectItem" value="<%= item.Id %>" /></td>
      <% foreach (string name in ItemsCollection.DisplayFieldNames) { %><td><%= item.FieldValues.ContainsKey(name) ? ItemToHtml(item.FieldValues[name]) : "" %></td><% } %>
    </tr>
    <% } %>
  </table>
  <% if (CurrentPage > 0) { %><a href="<%= PrevPageUrl %>">&lt;</a><% } %>
  <% if (CurrentPage < MaxPageNum) { %><a href="<%= NextPageUrl %>">&gt;</a><% } %>
  <input type="hidden" name="SelectedItems" id="SelectedItems" />
  <asp:Button ID="ButtonNext" runat="server" OnClick="ButtonNext_Click"
    OnClientClick="var ids = []; var boxes = document.getElementsByName('SelectItem'); for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) ids.push(boxes[i].value); document.getElementById('SelectedItems').value = ids.join('|');" />
  <asp:Button ID="ButtonCancel" runat="server" OnClientClick="window.history.back(); return false;" />
</asp:Content>
