<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase" MasterPageFile="~/_layouts/application.master" %>
<%-- Stands in for SharePoint's error page (_layouts/error.aspx), where SPUtility.TransferToErrorPage sends the user:
     the message of its ErrorText parameter, written as the product hands it (its ErrorWriter writes HTML). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Error</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Error</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <div id="ErrorText"><%= Request.QueryString["ErrorText"] %></div>
</asp:Content>
