<%@ Page Language="C#" Inherits="ElriFen.ListManagement.Basic.Layouts.ElriFen.ListManagement.Basic.about, ElriFen" MasterPageFile="~/_layouts/application.master" %>
<%-- List Management Basic's about page. --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server"><%= PageTitle %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server"><%= TitleText %></asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <h2 id="subtitle"><%= SubTitleText %></h2>
  <p id="description"><%= DescriptionText %></p>
  <p id="support"><%= TechnicalSupportText %></p>
  <p id="website"><%= WebsiteText %></p>
</asp:Content>
