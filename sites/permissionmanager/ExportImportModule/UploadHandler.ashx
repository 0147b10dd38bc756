<%@ WebHandler Language="C#" Class="ElriFen.EnterpriseSolution.ExportImportModule.UploadHandler, ElriFen" %>
