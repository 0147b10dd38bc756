<%@ Page Language="C#" Inherits="ElriFen.PermissionBoost.UploadXMLDialog, ElriFen" %>
<%-- UploadXMLDialog in its plainest form: the controls its code uses, by their IDs. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>UploadXMLDialog</title></head>
<body>
<h1><%= pageTitle %></h1>
<form id="form1" runat="server">
<asp:TextBox id="SettingDataTextBox" runat="server" />
<asp:FileUpload id="SettingFileUpload" runat="server" />
<asp:Label id="UploadFileLabel" runat="server" />
<asp:Button id="UploadButton" runat="server" />
<input type="button" id="OKButton" runat="server" />
<input type="button" id="CancelButton" runat="server" />
<asp:CustomValidator id="ErrorValidator" runat="server" />
</form>
</body>
</html>
