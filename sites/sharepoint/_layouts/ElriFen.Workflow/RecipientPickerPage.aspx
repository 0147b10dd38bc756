<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/_layouts/ElriFen.Workflow/DialogMaster.Master" Inherits="ElriFen.Workflow.Layouts.ApplicationPages.RecipientPickerPage" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- The recipients of a step: people, person columns of the item and of other lists (ExternalRecipientPage.aspx),
     e-mail addresses or columns, and variables. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table>
    <tr><td><asp:Label ID="SelectUserTitleLabel" runat="server" Text="Users" /><asp:Label ID="SelectUserDescLabel" runat="server" /></td><td><asp:Label ID="UserLabel" runat="server" /><SharePoint:PeopleEditor ID="PeopleEditor" runat="server" /></td></tr>
    <tr id="SelectUserColumnRow" runat="server"><td><asp:Label ID="SelectUserColumnTitleLabel" runat="server" Text="Person columns" /><asp:Label ID="SelectUserColumnDescLabel" runat="server" /></td>
      <td><asp:Label ID="PersonColumnLabel" runat="server" /><asp:Label ID="CurrentListPersonColumnLabel" runat="server" /><asp:CheckBoxList ID="PersonOrGroupFieldCheckBoxList" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblExternalListColumns" runat="server" Text="Columns of other lists" /><asp:Label ID="lblExternalListColumnsDescr" runat="server" /></td>
      <td><asp:Label ID="ExternalColumnLabel" runat="server" /><asp:CheckBox ID="EnableExternalColumnCheckBox" runat="server" />
        <asp:Panel ID="ExternalColumnPanel" runat="server"><div id="Div1" runat="server"><asp:Table ID="ExternalColumnTable" runat="server" /></div>
          <asp:HyperLink ID="AddExternalColumnHyperLink" runat="server" Text="Add" /><asp:HiddenField ID="ExternalHiddenValue" runat="server" /></asp:Panel></td></tr>
    <tr><td><asp:Label ID="EmailAddressTitleLabel" runat="server" Text="E-mail addresses" /><asp:Label ID="EmailAddressDescLabel" runat="server" /></td>
      <td><asp:Label ID="EmailAddressLabel" runat="server" /><asp:TextBox ID="EmailTextBox" runat="server" /><ElriFen:ColumnPicker ID="FieldDropDownList" runat="server" TargetControlID="EmailTextBox" EnableGroup="true" /><asp:Label ID="ErrorMessageLabel" runat="server" Visible="false" /></td></tr>
    <tr><td><asp:Label ID="LbWorflowVariableTitle" runat="server" Text="Variables" /><asp:Label ID="LbVariableDesc" runat="server" /></td><td><asp:Label ID="LbWorflowVariable" runat="server" /><asp:CheckBoxList ID="CheckBoxListWorkflowVariables" runat="server" /></td></tr>
  </table>
  <asp:HiddenField ID="hfRecipientID" runat="server" /><asp:HiddenField ID="hfRecipientValue" runat="server" /><asp:HiddenField ID="CanSetAgain" runat="server" />
</asp:Content>
