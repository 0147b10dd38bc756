<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/CVP/Masters/DojoDialog.Master" Inherits="ElriFen.EnterpriseSolution.CVP.PermissionPart.ColumnPermissionPart" %>
<asp:Content ContentPlaceHolderID="HeadContentPlaceHolder" runat="server">
  <script type="text/javascript" src="ColumnPermissionPart.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainWorkspaceContentPlaceHoder" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <div id="ColumnPermissionPartEditor"></div>
</asp:Content>
