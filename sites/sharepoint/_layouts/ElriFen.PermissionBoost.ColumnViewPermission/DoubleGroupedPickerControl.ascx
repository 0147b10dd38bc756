<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.DoubleGroupedPickerControl, ElriFen" %>
<%@ Register TagPrefix="efpermissionboost" Namespace="ElriFen.PermissionBoost" Assembly="ElriFen" %>
<%-- DoubleGroupedPickerControl in its plainest form: the controls its code uses, by their IDs, and the picker's lists
     and buttons (list 1: read-only columns, list 2: hidden columns). --%>
<efpermissionboost:DoubleGroupedItemPicker id="ItemPicker" runat="server" CandidateControlId="CandidateList"
    Result1ControlId="Result1List" Result2ControlId="Result2List" Add1ButtonId="Add1Button" Remove1ButtonId="Remove1Button"
    Add2ButtonId="Add2Button" Remove2ButtonId="Remove2Button" />
<table cellpadding="2" cellspacing="0">
<tr>
<td rowspan="2"><select id="CandidateList" runat="server" multiple="true" size="10" style="min-width:150px"></select></td>
<td align="center"><button id="Add1Button" runat="server" type="button">Read only &gt;</button><br /><br />
<button id="Remove1Button" runat="server" type="button">&lt; Remove</button></td>
<td><select id="Result1List" runat="server" multiple="true" size="4" style="min-width:150px"></select></td>
</tr>
<tr>
<td align="center"><button id="Add2Button" runat="server" type="button">Hidden &gt;</button><br /><br />
<button id="Remove2Button" runat="server" type="button">&lt; Remove</button></td>
<td><select id="Result2List" runat="server" multiple="true" size="4" style="min-width:150px"></select></td>
</tr>
</table>
