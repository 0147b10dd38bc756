<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.PermissionManager, ElriFen" %>
