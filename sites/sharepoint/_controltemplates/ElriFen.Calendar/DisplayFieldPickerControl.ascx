<%@ Control Language="C#" Inherits="ElriFen.Calendar.DisplayFieldPickerControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<SharePoint:GroupedItemPicker ID="ItemPicker" runat="server" />
<SharePoint:SPHtmlSelect ID="ResultSelect" runat="server" />
<SharePoint:SPHtmlSelect ID="CandidateSelect" runat="server" />
<button type="button" id="AddButton" runat="server"></button>
<button type="button" id="RemoveButton" runat="server"></button>
<button type="button" id="MoveUpButton" runat="server"></button>
<button type="button" id="MoveDownButton" runat="server"></button>
<SharePoint:EncodedLiteral ID="MoveUpLiteral" runat="server" />
<SharePoint:EncodedLiteral ID="MoveDownLiteral" runat="server" />
