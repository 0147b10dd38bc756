<%@ Control Language="C#" Inherits="ElriFen.Calendar.DisplayFieldPickerControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID; the picker names its lists and buttons. --%>
<SharePoint:GroupedItemPicker ID="ItemPicker" runat="server" CandidateControlId="CandidateSelect" ResultControlId="ResultSelect"
    AddButtonId="AddButton" RemoveButtonId="RemoveButton" />
<table cellpadding="2" cellspacing="0">
<tr>
<td><SharePoint:SPHtmlSelect ID="CandidateSelect" runat="server" multiple="true" size="8" style="min-width:150px" /></td>
<td align="center"><button type="button" id="AddButton" runat="server">Add &gt;</button><br /><br />
<button type="button" id="RemoveButton" runat="server">&lt; Remove</button></td>
<td><SharePoint:SPHtmlSelect ID="ResultSelect" runat="server" multiple="true" size="8" style="min-width:150px" /></td>
<td align="center"><button type="button" id="MoveUpButton" runat="server"><SharePoint:EncodedLiteral ID="MoveUpLiteral" runat="server" Text="Move Up" /></button><br /><br />
<button type="button" id="MoveDownButton" runat="server"><SharePoint:EncodedLiteral ID="MoveDownLiteral" runat="server" Text="Move Down" /></button></td>
</tr>
</table>
