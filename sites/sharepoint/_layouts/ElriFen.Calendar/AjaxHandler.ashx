<%@ WebHandler Language="C#" Class="ElriFen.Calendar.AjaxHandler, ElriFen" %>
