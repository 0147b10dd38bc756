<%@ WebHandler Language="C#" Class="ElriFen.CrossSiteLookup.Pages.LookupHandler" %>
