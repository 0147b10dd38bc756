<%@ Control Language="C#" Inherits="ElriFen.Calendar.PermissionSettingControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%@ Register TagPrefix="CalendarUC" TagName="UserAssignControl" Src="~/_controltemplates/ElriFen.Calendar/UserAssignControl.ascx" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<CalendarUC:UserAssignControl ID="AddUserAssignControl" runat="server" />
<CalendarUC:UserAssignControl ID="EditUserAssignControl" runat="server" />
<CalendarUC:UserAssignControl ID="DeleteUserAssignControl" runat="server" />
