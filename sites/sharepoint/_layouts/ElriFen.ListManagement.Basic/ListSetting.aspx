<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase, Microsoft.SharePoint" MasterPageFile="~/_layouts/application.master" %>
<%@ Register TagPrefix="ListManagement" TagName="ListSettingLeftNavBar" Src="~/_controltemplates/ElriFen.ListManagement.Basic/ListSetting/ListSettingLeftNavBar.ascx" %>
<%@ Import Namespace="ElriFen.ListManagement.Basic" %>
<%-- List Management's list settings: the modules of the catalogue in the left navigation (the repository has no code-behind
     for this page). --%>
<script runat="server">
  protected void Page_Load(object sender, EventArgs e)
  {
      LeftNavBar.Groups = ElriFen.ListManagement.Core.GenericSingleton<SolutionDescription>.Current.LibraryGroups;
      // The settings page of the chosen module: Advanced Filter's filter configuration of the list.
      if (string.Equals(Request.QueryString["Module"], "9ab91faa-d349-4747-a565-d240e0763de6", StringComparison.OrdinalIgnoreCase))
      {
          ModuleSettings.NavigateUrl = "/_layouts/15/ElriFen.ListManagement.AdvancedFilter/ConfigurationPage.aspx?List=" + HttpUtility.UrlEncode(Request.QueryString["List"]);
          ModuleSettings.Text = "Advanced Filter settings";
          ModuleSettings.Visible = true;
      }
  }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">ListSetting</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderLeftNavBar" runat="server">
  <ListManagement:ListSettingLeftNavBar ID="LeftNavBar" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <asp:HyperLink ID="ModuleSettings" runat="server" Visible="false" />
</asp:Content>
