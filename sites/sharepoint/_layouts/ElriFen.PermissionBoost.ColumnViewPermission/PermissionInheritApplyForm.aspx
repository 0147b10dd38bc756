<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionInheritApplyForm, ElriFen" %>
<%-- PermissionInheritApplyForm: works through the list's items under a long operation, then sends the browser on (no controls). --%>
