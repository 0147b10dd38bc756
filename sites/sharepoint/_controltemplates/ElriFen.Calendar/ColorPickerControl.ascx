<%@ Control Language="C#" Inherits="ElriFen.Calendar.ColorPickerControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<%-- The current colour is shown in the swatch; it and the link open the colour dialog. --%>
<div id="ColorPickerPanel" runat="server" style="display:inline-block;vertical-align:middle;cursor:pointer;"><div id="ColorDisplayerPanel" runat="server" style="width:24px;height:16px;border:1px solid #888;"></div></div>
<a id="ColorPickerLink" runat="server" href="javascript:;"><SharePoint:EncodedLiteral ID="ColorPickerLinkEncodedLiteral" runat="server" Text="Change color" /></a>
<input type="hidden" id="ColorValueHidden" runat="server" />
