<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.AccountManager, ElriFen" %>
