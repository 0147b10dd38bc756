<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.TagAndNotePage" MasterPageFile="~/_layouts/application.master" %>
<%-- Batch Edit (023): tags and notes for the selected items of a list (?listId={id}&id=1,2,3; all items without id).
     The page's script sends a callback: "Tag" with the tags (DataFrameManager$ctl06, "name|id;name|id") and the
     PrivateCheckbox / AppendChangeCheckbox switches, or the text of a note. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Tags and Notes</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:PlaceHolder ID="RecentItemControl" runat="server" />
  <input type="text" name="DataFrameManager$ctl06" />
  <input type="checkbox" id="PrivateCheckbox" name="PrivateCheckbox" />
  <input type="checkbox" id="AppendChangeCheckbox" name="AppendChangeCheckbox" />
  <textarea name="Note" rows="3" cols="40"></textarea>
  <input type="button" id="SaveButton" value="Save" />
</asp:Content>
