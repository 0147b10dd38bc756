<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Masters/Default.Master" Inherits="ElriFen.EnterpriseSolution.ManageAdminModule.ManageAdmin" %>
<asp:Content ContentPlaceHolderID="BodyContent" runat="server">
  <h2><asp:Literal ID="CaptionLiteral" runat="server" /></h2>
  <p><asp:Literal ID="DescriptionLiteral" runat="server" /></p>
  <p><asp:Label ID="UserNameLabel" runat="server" AssociatedControlID="UserNameTextBox" />
    <asp:TextBox ID="UserNameTextBox" runat="server" />
    <asp:Button ID="AddButton" runat="server" OnClick="AddButton_Click" />
    <asp:Label ID="MessageLabel" runat="server" EnableViewState="false" /></p>
  <table>
    <tr><th><asp:Literal ID="AdminNameLiteral" runat="server" /></th><th><asp:Literal ID="ActionsLiteral" runat="server" /></th></tr>
    <asp:Repeater ID="AdminRepeater" runat="server" OnItemDataBound="AdminRepeater_ItemDataBound" OnItemCommand="AdminRepeater_ItemCommand">
      <ItemTemplate>
        <tr><td class="admin"><asp:Literal ID="NameLiteral" runat="server" /></td><td><asp:LinkButton ID="DeleteButton" runat="server" CommandName="Delete" /></td></tr>
      </ItemTemplate>
    </asp:Repeater>
  </table>
</asp:Content>
