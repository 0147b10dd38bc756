<%@ Page Language="C#" Inherits="Microsoft.SharePoint.ApplicationPages.ViewNewPage" MasterPageFile="~/_catalogs/masterpage/default.master" %>
<%-- SharePoint's new view page (?List={id}): the view's name and the columns it shows (those shown in view forms). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Create View</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Create View</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  View Name: <asp:TextBox ID="ViewName" runat="server" />
  <h3>Columns</h3>
  <% foreach (Microsoft.SharePoint.SPField field in spFields) { if (field.Hidden || field.ShowInViewForms == false) continue; %>
    <div><input type="checkbox" name="ShouldDisplay" value="<%= HttpUtility.HtmlAttributeEncode(field.InternalName) %>"<%= spList.DefaultView.ViewFields.Exists(field.InternalName) ? " checked=\"checked\"" : "" %> /> <%= HttpUtility.HtmlEncode(field.Title) %></div>
  <% } %>
  <asp:Button ID="BtnOK" Text="OK" OnClick="BtnOK_Click" runat="server" />
</asp:Content>
