<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.SelectActionPage" MasterPageFile="~/_layouts/application.master" %>
<%-- Batch Edit (023): after an upload (?List={id}&uploadTime=...): check in the documents just uploaded, edit them all at
     once, or one by one; goes on to CheckinPage.aspx, BatchEdit.aspx or EditOneByOne.aspx with their IDs. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Select an action</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server">
  <script type="text/javascript" src="/_layouts/ElriFen.ListManagement.Basic/js/jquery.js"></script>
  <script type="text/javascript">
    // The product's jQuery alias, and the check-in choice taken away while an uploaded document lacks a required value.
    var bpe$ = window.bpe$ || jQuery;
    function disableCheckInPanel() {
      bpe$('input[id$="_CheckinRadioButton"]').prop('disabled', true).prop('checked', false).parent().css('color', 'gray');
      bpe$('input[id$="_EditAllRadioButton"]').prop('checked', true);
    }
  </script>
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:RadioButton ID="CheckinRadioButton" runat="server" GroupName="Action" Checked="true" Text="Check in" />
  <asp:RadioButton ID="EditAllRadioButton" runat="server" GroupName="Action" Text="Edit all" />
  <asp:RadioButton ID="EditOneByOneRadioButton" runat="server" GroupName="Action" Text="Edit one by one" />
  <asp:Button ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
</asp:Content>
