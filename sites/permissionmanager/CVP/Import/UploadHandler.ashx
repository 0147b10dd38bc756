<%@ WebHandler Language="C#" Class="ElriFen.EnterpriseSolution.CVP.Import.UploadHandler, ElriFen" %>
