<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.LicenseManager, ElriFen" %>
