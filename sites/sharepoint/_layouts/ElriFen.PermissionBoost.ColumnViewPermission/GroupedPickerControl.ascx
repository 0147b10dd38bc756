<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.GroupedPickerControl, ElriFen" %>
<%@ Register TagPrefix="spwebcontrols" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- GroupedPickerControl in its plainest form: the controls its code uses, by their IDs, and the picker's lists and buttons. --%>
<spwebcontrols:GroupedItemPicker id="ItemPicker" runat="server" CandidateControlId="CandidateList" ResultControlId="ResultList"
    AddButtonId="AddButton" RemoveButtonId="RemoveButton" DescriptionControlId="DescriptionText" />
<table cellpadding="2" cellspacing="0">
<tr>
<td><select id="CandidateList" runat="server" multiple="true" size="8" style="min-width:150px"></select></td>
<td align="center"><button id="AddButton" runat="server" type="button">Add &gt;</button><br /><br />
<button id="RemoveButton" runat="server" type="button">&lt; Remove</button></td>
<td><select id="ResultList" runat="server" multiple="true" size="8" style="min-width:150px"></select></td>
</tr>
<tr><td colspan="3"><span id="DescriptionText" runat="server">&nbsp;</span></td></tr>
</table>
