<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.CVPManager, ElriFen" %>
