<%@ Control Language="C#" Inherits="ElriFen.CascadedLookup.WebControls.CascadedLookupFieldEditor" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="Lookup" Assembly="ElriFen" Namespace="ElriFen.CrossSiteLookup.WebControls" %>
<%-- The settings of a Cascaded Lookup column: those of the Cross-Site Lookup column, then the view that filters the
     choices, its sorting, the filters (a column of the source list that must equal a parent column of this list;
     edited by CascadedLookupFieldEditor.js) and whether every item is offered when none matches. --%>
<asp:Panel ID="PanelAccessDeny" runat="server" Visible="false">
  <asp:Label ID="LabelAlert" runat="server" CssClass="ms-formvalidation" />
</asp:Panel>
<asp:Panel ID="MainPanel" runat="server">
  <h3 class="ms-standardheader"><asp:Label ID="LabelLookupColumnSettings" runat="server" /></h3>
  <asp:HyperLink ID="PurchaseLink" runat="server" Visible="false" />
  <table class="ms-authoringcontrols" width="100%">
    <tr><td>
      <SharePoint:InputFormControl ID="SourceWebInputControl" runat="server" />
      <asp:Label ID="LabelSourceWebTitle" runat="server" />
      <asp:DropDownList ID="DropDownListSPWebs" runat="server" />
      <asp:Label ID="LabelNoListInWeb" runat="server" CssClass="ms-formvalidation" Visible="false" />
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="SourceListInputControl" runat="server" />
      <asp:Label ID="LabelSourceListTitle" runat="server" />
      <select id="DropDownListSourceList" runat="server"></select>
      <asp:RequiredFieldValidator ID="LookupListRequiredFieldValidator" runat="server" ControlToValidate="DropDownListSourceList" Display="Dynamic" />
    </td></tr>
    <tr><td>
      <select id="DropDownListLookupField" runat="server"></select>
      <asp:Label ID="LabelLookupFieldMissed" runat="server" CssClass="ms-formvalidation" Visible="false" />
      <asp:RequiredFieldValidator ID="LookupFieldRequiredFieldValidator" runat="server" ControlToValidate="DropDownListLookupField" Display="Dynamic" />
    </td></tr>
    <tr><td>
      <asp:CheckBox ID="cbxAllowMultiValue" runat="server" />
      <span id="SpanDocLibWarning" runat="server"><SharePoint:EncodedLiteral ID="MultiLookupWarningForDocLibSupport" runat="server" /></span>
      <asp:CheckBox ID="cbxUnlimitedLengthInDocLib" runat="server" />
      <span id="SpanLengthWarning" runat="server"></span>
      <asp:CheckBox ID="cbxConvertType" runat="server" Visible="false" />
    </td></tr>
    <tr><td>
      <asp:Label ID="LabelAdvanceSettings" runat="server" />
      <SharePoint:InputFormControl ID="ifcLabelDependentLookupFields" runat="server" />
      <asp:Panel ID="AdditionalFieldsContainer" runat="server">
        <Lookup:AdditionalFieldsControl ID="AdditiionalFieldsList" runat="server" />
      </asp:Panel>
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="InputForm_CascadedViewFilter" runat="server" />
      <select id="DdlCascadedViewFilter" runat="server"></select>
      <asp:CheckBox ID="CbxSortingbySelectedView" runat="server" />
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="InputFormFilterSettingsTitle" runat="server" />
      <asp:Label ID="LabelFieldSettingTitle" runat="server" />
      <SharePoint:InputFormControl ID="InputFormFilterSettings" runat="server" />
      <asp:Label ID="LabelFilterSettingTitle" runat="server" />
      <asp:Label ID="LabelFieldFilterSetting" runat="server" />
      <asp:HyperLink ID="HyperLinkAddNewFilter" runat="server" NavigateUrl="javascript:void(0)" />
      <asp:CheckBox ID="ShowEmptyValueWhenNoMatchCbx" runat="server" />
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="InputForm_Filter" runat="server" />
      <asp:CheckBox ID="FilterByViewCheckBox" runat="server" />
      <asp:CheckBox ID="FolderModeCheckBox" runat="server" onclick="CancelOtherFilter(this)" />
      <asp:CheckBox ID="RemoveDuplicateItemsCheckBox" runat="server" />
    </td></tr>
    <tr><td>
      <asp:CheckBox ID="CheckBoxCreateNewItem" runat="server" />
      <asp:Label ID="LabelNewItemLinkText" runat="server" />
      <asp:TextBox ID="TextBoxNewItemLinkText" runat="server" />
      <asp:CustomValidator ID="CustomValidatorCreateItemLinkText" runat="server" ClientValidationFunction="SPBValidateCreateItemLinkText" Display="Dynamic" />
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="InputFormControlDefaultValue" runat="server" />
      <asp:RadioButtonList ID="RadioButtonListDefaultValue" runat="server">
        <asp:ListItem Value="None" Selected="True" />
        <asp:ListItem Value="First" />
      </asp:RadioButtonList>
    </td></tr>
    <tr><td>
      <SharePoint:InputFormControl ID="InputForm_Convert" runat="server" />
      <asp:HyperLink ID="ConvertFromLink" runat="server" />
    </td></tr>
  </table>
</asp:Panel>
