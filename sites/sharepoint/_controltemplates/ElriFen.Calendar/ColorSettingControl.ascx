<%@ Control Language="C#" Inherits="ElriFen.Calendar.ColorSettingControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="ColorPickerControl" Src="~/_controltemplates/ElriFen.Calendar/ColorPickerControl.ascx" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<asp:RadioButtonList ID="ColorTypeRadioButtonList" runat="server" />
<div id="ColorPickerPanel" runat="server">
<CalendarUC:ColorPickerControl ID="ColorPicker" runat="server" />
<CalendarUC:ColorPickerControl ID="ColorPickerText" runat="server" />
<asp:Panel ID="EventBarPreview" runat="server" />
</div>
