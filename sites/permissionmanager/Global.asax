<%@ Application Language="C#" Inherits="ElriFen.EnterpriseSolution.Global" %>
