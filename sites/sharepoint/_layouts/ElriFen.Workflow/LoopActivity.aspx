<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.LoopActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The loop step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. The condition, and at most how many
     passes. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:RadioButtonList ID="ConditionTypeRadioButtonList" runat="server">
    <asp:ListItem Value="basic" Text="Basic" />
    <asp:ListItem Value="advanced" Text="Advanced" />
  </asp:RadioButtonList>
  <ElriFen:BasicConditionEditor ID="BasicConditionEditor" runat="server" />
  <ElriFen:AdvancedConditionEditor ID="AdvancedControl" runat="server" />
  <asp:Literal ID="Literal2" runat="server" Text="Limit the passes" />
  <asp:CheckBox ID="chbEnableMaxLoopCount" runat="server" />
  <asp:Literal ID="Literal3" runat="server" Text="At most" />
  <asp:TextBox ID="txtMaxLoopCount" runat="server" />
</asp:Content>
