<%@ Page Language="C#" AutoEventWireup="true" Inherits="ElriFen.Workflow.Layouts.ElriFen.Workflow.LicenseExpired" %>
<%@ Register TagPrefix="wf" Namespace="ElriFen.Workflow.Controls" Assembly="ElriFen" %>
<%@ Register TagPrefix="ElriFen" Namespace="ElriFen.SharePoint.WebControls" Assembly="ElriFen" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="lic" Namespace="ElriFen.License" Assembly="ElriFen" %>
<%-- Where the designer sends its users once the licence is no longer valid. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Licence</title></head>
<body>
<form id="form1" runat="server">
  <lic:LicenseControl ID="spbLicenseControl" runat="server" />
</form>
</body>
</html>
