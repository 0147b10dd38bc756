<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ActionHandler" %>
<%-- Batch Edit (023): the ribbon's commands, posted as command=name&param=... (?List={id}): GetCheckOutConfirmMessage,
     FolderIsHaveItem, FolderIsHavePermission, QueryStatus, OneListControlDisable, IsAllItemsCheckedOut, ILikeIt,
     BatchApprovalReject, GetPdfStream (&ID=n), CheckoutEx; each answers JSON. --%>
