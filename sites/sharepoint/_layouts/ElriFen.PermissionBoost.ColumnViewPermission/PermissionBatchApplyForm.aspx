<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.PermissionBatchApplyForm, ElriFen" %>
<%-- PermissionBatchApplyForm: works through the list's items under a long operation, then sends the browser on (no controls). --%>
