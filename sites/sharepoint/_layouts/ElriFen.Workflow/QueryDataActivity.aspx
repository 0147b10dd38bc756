<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.QureyDataActivity" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- The query-data step's dialog: ?workflowID={workflow}&sequenceActivityID={activity}. The list and column to read,
     the chain of list conditions (QueryCondition.aspx, posted as the queryCondition fields) and the variable. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:Literal ID="LtrDescription" runat="server" />
  <table>
    <tr><td><span id="lbListTitle" runat="server">List</span></td><td><asp:Label ID="listName" runat="server" /><input type="hidden" id="returnListId" runat="server" /><input type="hidden" id="returnWebId" runat="server" /><asp:Label ID="SelectListError" runat="server" Visible="false" Text="Select a list." /></td></tr>
    <tr><td><span id="lbColumnTitle" runat="server">Column</span></td><td><asp:DropDownList ID="dpListSelectColumn" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpListSelectColumn_OnSelectedIndexChanged" /><asp:Label ID="SelectColumnError" runat="server" Visible="false" Text="Select a column." /></td></tr>
    <tr><td><asp:Label ID="labelCondition" runat="server" Text="Conditions" /></td><td><asp:HiddenField ID="hfCondition" runat="server" /><asp:Label ID="ConfigureConditionError" runat="server" Visible="false" Text="Configure the conditions." /></td></tr>
    <tr><td><span id="labelVarliable" runat="server">Store in variable</span></td><td><asp:DropDownList ID="dplistVarliable" runat="server" /><asp:Label ID="StoreInVariableError" runat="server" Visible="false" Text="Select a variable." /></td></tr>
  </table>
</asp:Content>
