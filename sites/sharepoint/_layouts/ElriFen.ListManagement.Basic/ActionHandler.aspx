<%@ Page Language="C#" Inherits="ElriFen.ListManagement.Basic.Layouts.ActionHandler, ElriFen" %>
<%-- List Management's AJAX status commands (POST: command=FolderIsHaveItem|FolderIsHavePermission|QueryStatus|
     OneListControlDisable|IsAllItemsCheckedOut, param, permission); the page writes the command's JSON itself. --%>
