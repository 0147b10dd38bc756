<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.LogManager, ElriFen" %>
