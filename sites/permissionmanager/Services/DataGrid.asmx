<%@ WebService Language="C#" Class="ElriFen.EnterpriseSolution.Services.DataGrid, ElriFen" %>
