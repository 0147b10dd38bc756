<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.Upload" MasterPageFile="~/_layouts/application.master" %>
<%-- Batch Edit (023): the upload entry of the ribbon's "upload and edit" (?List={id}&RootFolder=...&MultipleUpload=1):
     it sends the browser on to Html5Upload.aspx (SupportHtml5=1) or UploadEx.aspx with the same query. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server" />
