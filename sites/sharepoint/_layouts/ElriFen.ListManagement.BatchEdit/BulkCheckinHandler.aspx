<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.BulkCheckInHandler" %>
<%-- Batch Edit (023): which of the selected items (?List={id}&param=1,2,3) are checked out, answered as
     { valid: 'True', items: '|1|3', message: '...' }. --%>
