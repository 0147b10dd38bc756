<%@ Page Language="C#" Inherits="Microsoft.SharePoint.ApplicationPages.FieldCustomizationPage" MasterPageFile="~/_layouts/application.master" %>
<%-- SharePoint's new column page under the name Cross-Site Lookup's ConvertFromForm links to (?List={id}&FieldTypeParam={type};
     a site column, without List, is not served): as FldNew.aspx. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Create Column</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Create Column</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:TextBox ID="DisplayName" runat="server" />
  <asp:RequiredFieldValidator ID="DisplayNameRequired" runat="server" ControlToValidate="DisplayName" ErrorMessage="You must specify a value for this required field." />
  <asp:RadioButtonList ID="FieldTypes" runat="server" />
  <asp:PlaceHolder ID="FieldEditorSection" runat="server" />
  <asp:PlaceHolder ID="FieldEditorNewSection" runat="server" />
  <asp:Button ID="BtnOK" runat="server" Text="OK" OnClick="BtnOK_Click" />
</asp:Content>
