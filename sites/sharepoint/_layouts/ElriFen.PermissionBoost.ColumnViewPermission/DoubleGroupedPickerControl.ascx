<%@ Control Language="C#" Inherits="ElriFen.PermissionBoost.DoubleGroupedPickerControl, ElriFen" %>
<%@ Register TagPrefix="efpermissionboost" Namespace="ElriFen.PermissionBoost" Assembly="ElriFen" %>
<%-- DoubleGroupedPickerControl in its plainest form: the controls its code uses, by their IDs. --%>
<efpermissionboost:DoubleGroupedItemPicker id="ItemPicker" runat="server" />
