<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit.jeRender" %>
<%-- Batch Edit (023): the script that tells the ribbon's client code whether the licence (or trial) is valid, with the
     message to show when it is not. --%>
