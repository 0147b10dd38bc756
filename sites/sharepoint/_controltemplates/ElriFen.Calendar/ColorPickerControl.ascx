<%@ Control Language="C#" Inherits="ElriFen.Calendar.ColorPickerControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<div id="ColorPickerPanel" runat="server"></div>
<div id="ColorDisplayerPanel" runat="server"></div>
<a id="ColorPickerLink" runat="server"></a>
<SharePoint:EncodedLiteral ID="ColorPickerLinkEncodedLiteral" runat="server" />
<input type="hidden" id="ColorValueHidden" runat="server" />
