<%@ Control Language="C#" Inherits="ElriFen.Calendar.UserAssignControl, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009) settings control: the controls its code uses, by ID. --%>
<asp:RadioButtonList ID="AssignTypeRDBList" runat="server"><asp:ListItem Value="0">Default permission</asp:ListItem><asp:ListItem Value="1">Custom permission</asp:ListItem></asp:RadioButtonList>
<SharePoint:PeopleEditor ID="SpecifyPeople" runat="server" />
