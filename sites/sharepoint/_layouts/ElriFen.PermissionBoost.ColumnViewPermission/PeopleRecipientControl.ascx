<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.PeopleRecipientControl, ElriFen" %>
<%@ Register TagPrefix="spwebcontrols" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- PeopleRecipientControl in its plainest form: the controls its code uses, by their IDs. --%>
<spwebcontrols:PeopleEditor id="PeopleEditor" runat="server" />
