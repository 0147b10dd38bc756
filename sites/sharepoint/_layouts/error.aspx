<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase" MasterPageFile="~/_layouts/application.master" %>
<%-- Stands in for SharePoint's error page (_layouts/error.aspx), where SPUtility.TransferToErrorPage sends the user:
     the message it kept under the ErrorId parameter's name, written as the product hands it (its ErrorWriter writes HTML). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Error</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">Error</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <div id="ErrorText"><%= HttpRuntime.Cache["ErrorText" + Request.QueryString["ErrorId"]] %></div>
</asp:Content>
