<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.EnterpriseSolution.Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Permission Manager</title></head>
<body>
  <form id="form1" runat="server">
    <h1>Permission Manager</h1>
    <p>User name
      <asp:TextBox ID="UserNameTextBox" runat="server" /></p>
    <p>Password
      <asp:TextBox ID="PasswordTextBox" runat="server" TextMode="Password" /></p>
    <asp:Button ID="SignInButton" runat="server" OnClick="SignInButton_Click" />
    <asp:Label ID="MessageLabel" runat="server" />
  </form>
</body>
</html>
