<%@ Page Language="C#" Inherits="Microsoft.SharePoint.WebControls.LayoutsPageBase" MasterPageFile="~/_layouts/dialog.master" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%-- Stands in for SharePoint's picker tree page (_layouts/PickerTreeView.aspx), which LaunchPickerTreeDialog opens: the
     folders of the list (?List={id}), its root folder and the folders under it, one to choose; OK hands the chosen one
     back: [web id, list id, folder's URL in the web, its full URL, its name]. A library's Forms folder (no list item)
     is not offered. --%>
<script runat="server">
  protected override void OnLoad(EventArgs e)
  {
      base.OnLoad(e);
      ((Microsoft.SharePoint.WebControls.DialogMaster)Master).OkButton.OnClientClick = "pickerTreeOk(); return false;";
  }

  // A folder's choice, then the folders under it, indented.
  protected string Folders(SPFolder folder, int depth)
  {
      SPWeb web = SPContext.Current.Web;
      string value = "[\"" + web.ID.ToString("B") + "\",\"" + SPContext.Current.List.ID.ToString("B") + "\",\""
          + HttpUtility.JavaScriptStringEncode(folder.Url) + "\",\""
          + HttpUtility.JavaScriptStringEncode(Microsoft.SharePoint.Utilities.SPHttpUtility.UrlPathEncode(web.Url.TrimEnd('/') + "/" + folder.Url, true)) + "\",\""
          + HttpUtility.JavaScriptStringEncode(folder.Name) + "\"]";
      string html = "<div style=\"padding-left:" + (depth * 20) + "px\"><label><input type=\"radio\" name=\"PickerTreeFolder\" value=\""
          + HttpUtility.HtmlAttributeEncode(value) + "\"" + (depth == 0 ? " checked=\"checked\"" : "") + " /> "
          + HttpUtility.HtmlEncode(depth == 0 ? SPContext.Current.List.Title : folder.Name) + "</label></div>";
      foreach (SPFolder sub in folder.SubFolders)
          if (sub.Item != null)
              html += Folders(sub, depth + 1);
      return html;
  }
</script>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitle" runat="server">Select a folder</asp:Content>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
  <script type="text/javascript">
    function pickerTreeOk() {
      var chosen = document.querySelector('input[name=PickerTreeFolder]:checked');
      if (chosen) window.frameElement.commitPopup(JSON.parse(chosen.value));
    }
  </script>
  <%= Folders(SPContext.Current.List.RootFolder, 0) %>
</asp:Content>
