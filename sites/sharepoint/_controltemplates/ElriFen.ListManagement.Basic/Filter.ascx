<%@ Control Language="C#" Inherits="ElriFen.ListManagement.CONTROLTEMPLATES.Filter, ElriFen" %>
<%-- List Management Basic's filter user control (its code-behind does nothing yet). --%>
