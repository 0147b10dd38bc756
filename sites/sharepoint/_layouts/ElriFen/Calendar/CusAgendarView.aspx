<%@ Page Language="C#" MasterPageFile="~/_layouts/application.master" Inherits="ElriFen.Calendar.Layouts.ElriFen.Calendar.CusAgendarView, ElriFen" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%@ Register TagPrefix="ElriFen" Assembly="ElriFen" Namespace="ElriFen.SharePoint.WebControls" %>
<%@ Register TagPrefix="Calendar" Assembly="ElriFen" Namespace="ElriFen.Calendar.WebControls" %>
<%-- Calendar Rollup (009): Rename the agenda columns. The controls its code-behind uses, by ID. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <SharePoint:FormDigest ID="FormDigest1" runat="server" />
  <asp:Button ID="BtnSave" runat="server" />
  <asp:Button ID="BtnCancel" runat="server" />
</asp:Content>
