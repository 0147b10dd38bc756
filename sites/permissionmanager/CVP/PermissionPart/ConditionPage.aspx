<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/CVP/Masters/DojoDialog.Master" Inherits="ElriFen.EnterpriseSolution.CVP.PermissionPart.ConditionPage" %>
<%@ Register TagPrefix="cvp" Namespace="ElriFen.EnterpriseSolution.CVP.PermissionPart" Assembly="ElriFen" %>
<%@ Register TagPrefix="spb" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<asp:Content ContentPlaceHolderID="HeadContentPlaceHolder" runat="server">
  <script type="text/javascript" src="ConditionPage.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainWorkspaceContentPlaceHoder" runat="server">
  <cvp:ConditionManager ID="ConditionManager" runat="server" />
  <spb:AdvancedConditionEditor ID="AdvancdeCondition" runat="server" />
</asp:Content>
