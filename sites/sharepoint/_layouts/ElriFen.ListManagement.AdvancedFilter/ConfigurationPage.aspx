<%@ Page Language="C#" Inherits="ElriFen.ListManagement.AdvancedFilter.LAYOUTS.ConfigurationPage, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- Advanced Filter's settings of a list (?List={guid}): the columns the filter panel offers (name and position), how
     their conditions combine and whether the panel keeps its state. The page saves through AjaxHandler.ashx
     (command=saveConfig); the settings are kept in the list's root folder properties. The sections are
     InputFormSections (title and description) with their inputs below them; CriteriaSettingControl, MatchRulesControl
     and FilterPanelControl, declared by the code-behind and never used, have no control here. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">
  <SharePoint:EncodedLiteral ID="PageTitleTxt" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server">
  <script type="text/javascript">window.ElriFen = window.ElriFen || {}; ElriFen.ListManagement = ElriFen.ListManagement || {}; ElriFen.ListManagement.AdvancedFilter = ElriFen.ListManagement.AdvancedFilter || {};</script>
  <script type="text/javascript" src="/_layouts/ElriFen.ListManagement.AdvancedFilter/scripts/configuration.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <table id="AdvancedFilterConfiguration">
    <SharePoint:InputFormSection ID="CriteriaSettingSection" runat="server" Title="Filter columns" Description="Choose the columns that the filter panel offers, their names and their order." />
    <tr><td colspan="2">
      <asp:Repeater ID="ColumnSettingRpt" runat="server">
        <HeaderTemplate><table id="ColumnSettings"><tr><th></th><th>Column</th><th>Display name</th><th>Position</th></tr></HeaderTemplate>
        <ItemTemplate>
          <tr class="column" data-internalname="<%# Eval("InternalName") %>" data-columntype="<%# Eval("ColumnType") %>">
            <td><input type="checkbox" class="selected" /></td>
            <td><%# HttpUtility.HtmlEncode((string)Eval("DisplayName")) %></td>
            <td><input type="text" class="customname" value="<%# HttpUtility.HtmlAttributeEncode((string)Eval("DisplayName")) %>" /></td>
            <td><input type="text" class="position" value="<%# Eval("Position") %>" /></td>
          </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
      </asp:Repeater>
    </td></tr>
    <SharePoint:InputFormSection ID="MatchRulesSection" runat="server" />
    <tr><td colspan="2"><asp:DropDownList ID="MatchTypeDDL" runat="server" /></td></tr>
    <SharePoint:InputFormSection ID="FilterPanelSection" runat="server" />
    <tr><td colspan="2"><asp:CheckBox ID="RememberStatusCbx" runat="server" /></td></tr>
    <tr><td colspan="2">
      <asp:Button ID="ButtonSave" runat="server" OnClientClick="return ElriFen.ListManagement.AdvancedFilter.SaveConfiguration();" UseSubmitBehavior="false" />
      <asp:Button ID="ButtonCancel" runat="server" OnClientClick="window.history.back(); return false;" UseSubmitBehavior="false" />
    </td></tr>
  </table>
</asp:Content>
