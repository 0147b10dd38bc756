<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.GroupedPickerControl, ElriFen" %>
<%@ Register TagPrefix="spwebcontrols" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- GroupedPickerControl in its plainest form: the controls its code uses, by their IDs. --%>
<spwebcontrols:GroupedItemPicker id="ItemPicker" runat="server" />
