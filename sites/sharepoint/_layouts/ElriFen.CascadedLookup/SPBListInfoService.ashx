<%@ WebHandler Language="C#" Class="ElriFen.CrossSiteLookup.Pages.SPBListInfoService" %>
