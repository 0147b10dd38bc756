<%@ Page Language="C#" Inherits="ElriFen.License.LicenseCodeForm, ElriFen" %>
<%-- The licence pages' upload frame: a chosen .txt or .key file (under 20000 bytes) is posted and its text put into
     the licence code box of the page around the frame. --%>
<!DOCTYPE html>
<html>
<head><title>License file</title></head>
<body>
  <form id="LicenseCodeForm" runat="server" enctype="multipart/form-data">
    <asp:FileUpload ID="LicenseFileUpload" runat="server" onchange="this.form.submit();" />
    <asp:TextBox ID="LicenseCodeTextBox" runat="server" TextMode="MultiLine" style="display:none" />
    <span id="fileExtensionPatten" style="display:none"><asp:Literal ID="fileExtensionPatten" runat="server" /></span>
    <span id="invalidLicenseFormatMessage" style="display:none"><asp:Literal ID="invalidLicenseFormatMessage" runat="server" /></span>
  </form>
  <script type="text/javascript">
    (function () {
      var code = document.getElementById('LicenseCodeTextBox').value;
      if (!code || !window.parent || window.parent === window) return;
      var boxes = window.parent.document.getElementsByTagName('textarea');
      for (var i = 0; i < boxes.length; i++) {
        if (/(LicenseTextBox|LicenseCodeTextBox)$/.test(boxes[i].id)) boxes[i].value = code;
      }
    })();
  </script>
</body>
</html>
