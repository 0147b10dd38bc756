<%@ WebHandler Language="C#" Class="ElriFen.ListManagement.AdvancedFilter.LAYOUTS.AjaxHandler" %>
<%@ Assembly Name="ElriFen" %>
