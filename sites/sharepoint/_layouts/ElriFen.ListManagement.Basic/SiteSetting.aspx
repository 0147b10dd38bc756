<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase, Microsoft.SharePoint" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="ListManagement" TagName="ListSettingLeftNavBar" Src="~/_controltemplates/ElriFen.ListManagement.Basic/ListSetting/ListSettingLeftNavBar.ascx" %>
<%@ Import Namespace="ElriFen.ListManagement.Basic" %>
<%-- List Management's site settings: the modules of the catalogue in the left navigation (the repository has no code-behind
     for this page). --%>
<script runat="server">
  protected void Page_Load(object sender, EventArgs e)
  {
      LeftNavBar.Groups = ElriFen.ListManagement.Core.GenericSingleton<SolutionDescription>.Current.LibraryGroups;
  }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">SiteSetting</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderLeftNavBar" runat="server">
  <ListManagement:ListSettingLeftNavBar ID="LeftNavBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server" />
