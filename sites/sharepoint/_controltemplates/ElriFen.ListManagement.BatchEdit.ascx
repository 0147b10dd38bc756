<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="BatchEdit" Assembly="ElriFen" Namespace="ElriFen.ListManagement.BatchEdit.WebControls" %>
<%-- Batch Edit (023): the rendering templates of its edit forms. SPB_LM_BatchEdit_Template is BatchEditForm's (the edit of
     many items at once: select-all link, content type change, column copies, preserving the system information, a row
     per column); the one-by-one forms (EditOneByOneForm) take PRIBENIX_LM_BathEdit_OneByOne_Template (documents) or
     SPB_LM_BathEdit_OneByOne_Template (list items), and CustomGenericForm when the user may only read the item. Each
     column's row (SPB_LM_BatchEdit_CompositeField) holds its check box (FieldCheckBox, the second control of the row),
     its field control (FormField) and its fill option; a one-by-one row (SPB_LM_OneByOne_FieldIterator) its field control
     and lock. Each row has the markers the forms' script (js/ListManagement.Classify.PageComponent.js) keeps and the server
     reads, named by the column's internal name: hid_manual_ (1: the typed value; 0: copied from the column in hid_fld_),
     hid_fld_title_, hid_fillemptyonly_, hid_lck_ (one by one: keep the value for the next items), appendColumn_. --%>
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
      <tr><td><SharePoint:ChangeContentType runat="server" /> <a id="lckbt_ContentTypeLock" href="javascript:;">Lock</a><input type="hidden" id="hid_lck_ContentTypeLock" name="hid_lck_ContentTypeLock" value="0" /></td></tr>
      <tr id="PreservTr" runat="server"><td><input type="checkbox" name="Preserve_851FD120_C942_440E_AB94_5A14A42FFA88" /> Keep Modified and Modified By</td></tr>
      <tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" Text="No property can be edited" /></td></tr>
    </table>
    <BatchEdit:OneByOneListFieldIterator runat="server" TemplateName="SPB_LM_OneByOne_FieldIterator" ControlMode="Edit" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="SPB_LM_BathEdit_OneByOne_Template" runat="server">
  <Template>
    <table id="spb_lm_BatchEdit_Form">
      <tr><td><SharePoint:ChangeContentType runat="server" /> <a id="lckbt_ContentTypeLock" href="javascript:;">Lock</a><input type="hidden" id="hid_lck_ContentTypeLock" name="hid_lck_ContentTypeLock" value="0" /></td></tr>
      <tr id="PreservTr" runat="server"><td><input type="checkbox" name="Preserve_851FD120_C942_440E_AB94_5A14A42FFA88" /> Keep Modified and Modified By</td></tr>
      <tr><td><asp:Label ID="LabelNoEditableProperty" runat="server" Visible="false" Text="No property can be edited" /></td></tr>
    </table>
    <BatchEdit:OneByOneListFieldIterator runat="server" TemplateName="SPB_LM_OneByOne_FieldIterator" ControlMode="Edit" />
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
<SharePoint:RenderingTemplate ID="SPB_LM_OneByOne_FieldIterator" runat="server">
  <Template>
    <tr><td class="ms-formlabel" valign="top"><SharePoint:FieldLabel runat="server" /></td><td class="ms-formbody" valign="top">
    <div id="editctl_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"><SharePoint:FormField ID="FormField" runat="server" /></div>
    <div id="mapctl_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" style="display:none"><span id="map_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"></span> <span id="cfv_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"></span></div>
    <a id="map_btn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" href="javascript:;">Copy</a> <a id="edit_btn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" href="javascript:;" style="display:none">Edit</a> <a id="lckbt_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" href="javascript:;">Lock</a>
    <input type="hidden" id="hid_manual_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_manual_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" value="1" /><input type="hidden" id="hid_fld_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_fld_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" /><input type="hidden" id="hid_fld_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_fld_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" /><input type="hidden" id="hid_lck_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_lck_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" value="0" />
    </td></tr>
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="SPB_LM_BatchEdit_CompositeField" runat="server">
  <Template>
    <input type="checkbox" id="FieldCheckBox" runat="server" />
    <SharePoint:FieldLabel runat="server" />
    <div id="editctl_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"><SharePoint:FormField ID="FormField" runat="server" /></div>
    <div id="mapctl_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" style="display:none"><span id="map_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"></span> <span id="cfv_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />"></span></div>
    <a id="map_btn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" href="javascript:;">Copy</a> <a id="edit_btn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" href="javascript:;" style="display:none">Edit</a>
    <div id="appendDiv_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" style="display:none"><input type="checkbox" id="appendColumn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="appendColumn_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" /> Append</div>
    <input type="hidden" id="hid_manual_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_manual_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" value="1" /><input type="hidden" id="hid_fld_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_fld_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" /><input type="hidden" id="hid_fld_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_fld_title_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" /><input type="hidden" id="hid_fillemptyonly_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" name="hid_fillemptyonly_<SharePoint:FieldProperty PropertyName="InternalName" runat="server" />" />
    <span class="<asp:Literal ID="FillOptionCssClass" runat="server" />" title="<asp:Literal ID="FillOptionTitle" runat="server" />"><asp:Literal ID="FillOptionValue" runat="server" /></span>
  </Template>
</SharePoint:RenderingTemplate>
