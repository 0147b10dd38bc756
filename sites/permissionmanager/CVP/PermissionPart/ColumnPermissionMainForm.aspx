<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/CVP/Masters/DojoDialog.Master" Inherits="ElriFen.EnterpriseSolution.CVP.PermissionPart.ColumnPermissionMainForm" %>
<asp:Content ContentPlaceHolderID="MainWorkspaceContentPlaceHoder" runat="server">
  <h2><asp:Literal ID="TitleLiteral" runat="server" /></h2>
  <ul>
    <asp:Repeater ID="PartRepeater" runat="server">
      <ItemTemplate><li class="<%# (bool)Eval("Enabled") ? "enabled" : "disabled" %>"><a class="part" href="<%# HttpUtility.HtmlAttributeEncode((string)Eval("Url")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></a></li></ItemTemplate>
    </asp:Repeater>
  </ul>
  <asp:HyperLink ID="AddPartHyperLink" runat="server" />
</asp:Content>
