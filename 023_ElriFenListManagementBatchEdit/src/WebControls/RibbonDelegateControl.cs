/*
 * On each render, publishes a client variable BatchEditUploadPageUrl pointing to UploadDoc.aspx
 * under the current web's layouts path. The URL carries the list ID in braced form, the current
 * root folder and a multiple-upload flag.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using ElriFen.ListManagement.Core.Compatibility;
using ElriFen.SharePoint;



namespace ElriFen.ListManagement.BatchEdit.WebControls
{
  public class RibbonDelegateControl : System.Web.UI.WebControls.WebControl
  {
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      // Always empty here, so the Source parameter is sent without a value.
      string folderUrl = string.Empty;
      string strRedirect = string.Format("var BatchEditUploadPageUrl = '{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/{1}?List={2}&RootFolder={3}&Source={4}&MultipleUpload=1';",
        SPContext.Current.Web.Url,
        "UploadDoc.aspx",
        SPHttpUtility.UrlKeyValueEncode(SPContext.Current.ListId.ToString("B")),
        SPHttpUtility.UrlKeyValueEncode(SPContext.Current.RootFolderUrl),
        HttpUtility.UrlEncode(folderUrl));
      // The script text is its own key, so it is registered only once per page.
      Page.ClientScript.RegisterStartupScript(this.GetType(), strRedirect, strRedirect, true);


    }
  }
}
