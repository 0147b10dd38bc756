<%@ Page Language="C#" Inherits="Microsoft.SharePoint.ApplicationPages.FieldEditPage" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- SharePoint's change column page under the name Cross-Site Lookup's ConvertFromForm sends a converted list column to
     (?List={id}&Field={internal name}; a site column, without List, is not served): as FldEdit.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Change Column</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Change Column</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderFormDigest" runat="server"><SharePoint:FormDigest runat="server" /></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <script type="text/javascript">
    // SharePoint's page function: Delete asks first (a content type's column, 1, is only removed from it).
    function DeleteFieldConfirmation(isContentTypeField) {
      return window.confirm(isContentTypeField ? "This column will be removed from the content type. Are you sure?"
        : "This column will be removed and all the data in it will be deleted. Are you sure you want to delete this column?");
    }
  </script>
  <asp:TextBox ID="DisplayName" runat="server" />
  <asp:RequiredFieldValidator ID="DisplayNameRequired" runat="server" ControlToValidate="DisplayName" ErrorMessage="You must specify a value for this required field." />
  <asp:RadioButtonList ID="FieldTypes" runat="server" />
  <asp:PlaceHolder ID="FieldEditorSection" runat="server" />
  <asp:PlaceHolder ID="FieldEditorNewSection" runat="server" />
  <asp:Button ID="BtnOK" runat="server" Text="OK" OnClick="BtnOK_Click" />
  <asp:Button ID="BtnDelete" runat="server" Text="Delete" />
</asp:Content>
