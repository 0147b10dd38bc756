<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.ConditionalActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The condition step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. A basic (rows) or an advanced
     (expression) condition. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:RadioButtonList ID="rbtnType" runat="server">
    <asp:ListItem Value="basic" Text="Basic" />
    <asp:ListItem Value="advanced" Text="Advanced" />
  </asp:RadioButtonList>
  <ElriFen:BasicConditionEditor ID="BasicConditionEditor" runat="server" />
  <ElriFen:AdvancedConditionEditor ID="AdvancedControl" runat="server" />
</asp:Content>
