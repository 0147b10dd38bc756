<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.SystemUserManager, ElriFen" %>
