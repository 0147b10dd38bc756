<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the rendering templates of its edit forms. SPB_LM_BatchEdit_Template is BatchEditForm's (the edit of
     many items at once: select-all link, content type change, column copies, preserving the system information, a row
     per column); the one-by-one forms (EditOneByOneForm) take PRIBENIX_LM_BathEdit_OneByOne_Template (documents) or
     SPB_LM_BathEdit_OneByOne_Template (list items), and CustomGenericForm when the user may only read the item. Each
     column's row (SPB_LM_BatchEdit_CompositeField) holds its check box (FieldCheckBox, the second control of the row),
     its field control (FormField) and its fill option. --%>
<SharePoint:RenderingTemplate ID="SPB_LM_BatchEdit_Template" runat="server">
  <Template>
    <table id="spb_lm_BatchEdit_Form">
      <tr><td><asp:HyperLink ID="HyperLinkSelectAllField" runat="server" NavigateUrl="javascript:;" Text="Select all" /></td></tr>
      <tr><td><asp:Panel ID="SPB_LM_BatchEdit_ChangeContentType" runat="server"><asp:CheckBox ID="ChkChangeContentType" runat="server" Text="Change the content type" /></asp:Panel></td></tr>
      <tr id="PreservTr" runat="server"><td><input type="checkbox" name="Preserve_851FD120_C942_440E_AB94_5A14A42FFA88" /> Keep Modified and Modified By</td></tr>
      <tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" Text="No property can be edited" /><asp:HiddenField ID="MappingColumnHiddenField" runat="server" /></td></tr>
    </table>
    <BatchEdit:SPBListFieldIterator runat="server" TemplateName="SPB_LM_BatchEdit_FieldIterator" ControlMode="Edit" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="PRIBENIX_LM_BathEdit_OneByOne_Template" runat="server">
  <Template>
    <table id="spb_lm_BatchEdit_Form">
      <tr><td><asp:DropDownList ID="ContentTypeChoice" runat="server" /></td></tr>
      <tr id="PreservTr" runat="server"><td><input type="checkbox" name="Preserve_851FD120_C942_440E_AB94_5A14A42FFA88" /> Keep Modified and Modified By</td></tr>
      <tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" Text="No property can be edited" /></td></tr>
    </table>
    <BatchEdit:OneByOneListFieldIterator runat="server" ControlMode="Edit" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="SPB_LM_BathEdit_OneByOne_Template" runat="server">
  <Template>
    <table id="spb_lm_BatchEdit_Form">
      <tr><td><asp:DropDownList ID="ContentTypeChoice" runat="server" /></td></tr>
      <tr id="PreservTr" runat="server"><td><input type="checkbox" name="Preserve_851FD120_C942_440E_AB94_5A14A42FFA88" /> Keep Modified and Modified By</td></tr>
      <tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" Text="No property can be edited" /></td></tr>
    </table>
    <BatchEdit:OneByOneListFieldIterator runat="server" ControlMode="Edit" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="CustomGenericForm" runat="server">
  <Template>
    <table id="spb_lm_BatchEdit_Form"><tr id="PreservTr" runat="server"><td></td></tr><tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" /></td></tr></table>
    <SharePoint:ListFieldIterator runat="server" ControlMode="Display" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="SPB_LM_BatchEdit_FieldIterator" runat="server">
  <Template>
    <BatchEdit:SPBCompositeField runat="server" TemplateName="SPB_LM_BatchEdit_CompositeField" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="SPB_LM_BatchEdit_CompositeField" runat="server">
  <Template>
    <input type="checkbox" id="FieldCheckBox" runat="server" />
    <SharePoint:FieldLabel runat="server" />
    <SharePoint:FormField ID="FormField" runat="server" />
    <span class="<asp:Literal ID="FillOptionCssClass" runat="server" />" title="<asp:Literal ID="FillOptionTitle" runat="server" />"><asp:Literal ID="FillOptionValue" runat="server" /></span>
  </Template>
</SharePoint:RenderingTemplate>
