<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.SearchManager, ElriFen" %>
