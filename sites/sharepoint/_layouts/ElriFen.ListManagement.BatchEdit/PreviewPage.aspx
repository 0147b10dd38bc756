<%@ Page Language="C#" Inherits="ElriFen.ListManagement.BatchEdit.Layouts.PreviewPage" %>
<%-- Batch Edit (023): the preview of a document in the one-by-one edit (?List={id}&ID=n): an image shown as is, a PDF
     through PDFObject from ActionHandler.aspx's GetPdfStream. --%>
<html>
<head runat="server"><title></title></head>
<body>
  <form runat="server">
    <div id="imgDiv" runat="server" visible="false"><img id="perviewImg" runat="server" alt="" /></div>
    <script type="text/javascript"><%= Script %></script>
  </form>
</body>
</html>
