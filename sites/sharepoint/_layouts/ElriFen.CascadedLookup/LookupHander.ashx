<%@ WebHandler Language="C#" Class="ElriFen.CascadedLookup.Pages.LookupHandler" %>
