<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.SelectColumnPage" MasterPageFile="~/_layouts/dialog.master" %>
<%-- Batch Edit (023): the edit form's dialog that picks the column to copy a column's value from
     (?List={id}&ctId={content type}&fldName={column}&mc=target-$-source=$=...). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Select a column</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:DropDownList ID="FieldDropDownList" runat="server" />
  <asp:Label ID="NoFieldLabel" runat="server" Visible="false" Text="No column to copy from" />
  <script type="text/javascript">
    // The dialog's OK (SelectColumnPage: "return selectColumn(list id)"): the chosen column goes back to the edit form.
    function selectColumn(listId) {
      var list = document.getElementById(listId);
      if (list.value == '-1') { alert(warningMsg); return false; }
      SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, { internalName: list.value, title: list.options[list.selectedIndex].text });
      return false;
    }
  </script>
</asp:Content>
