<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.EnterpriseSolution.CVP.Import.ImportPermission" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title><script type="text/javascript" src="ImportPermission.js"></script></head>
<body>
  <form id="form1" runat="server" enctype="multipart/form-data">
    <p><asp:Label ID="FileNameLabel" runat="server" AssociatedControlID="ConfigFileUpload" /><asp:FileUpload ID="ConfigFileUpload" runat="server" /></p>
    <p><asp:Label ID="ErrorLabel" runat="server" /></p>
    <p><asp:Label ID="ImportNote" runat="server" /></p>
    <asp:Button ID="OKButton" runat="server" />
    <asp:Button ID="CancelButton" runat="server" OnClientClick="window.parent.postMessage({ cancel: true }, '*'); window.close(); return false;" />
  </form>
</body>
</html>
