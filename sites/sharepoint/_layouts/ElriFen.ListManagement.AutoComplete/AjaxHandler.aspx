<%@ Page Language="C#" Inherits="ElriFen.ListManagement.AutoComplete.AjaxHandler" %>
<%-- Batch Edit (023), auto-complete of text columns: the JSON list of the column's values that begin with the
     keyword (?List={id}&field=internal name&keyword=text), for a column the list's auto-complete settings switch on. --%>
