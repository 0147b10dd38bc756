<%@ Control Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.CONTROLTEMPLATES.ListManagement_CheckIn" %>
<%-- Batch Edit (023): a user control with no server-side logic. --%>
