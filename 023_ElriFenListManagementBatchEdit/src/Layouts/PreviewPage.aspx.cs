/*
 * Builds a preview for the current list item's file. PDFs are embedded through a client script
 * that loads the file from an action handler URL, and any other file is shown in an image element
 * pointing at the file's own URL. The work happens at prerender, after the page title is set from
 * resources.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.BatchEdit.Resource;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class PreviewPage : System.Web.UI.Page
    {
        #region Protected Variables

        protected HtmlGenericControl imgDiv;

        protected HtmlImage perviewImg;

        protected string Script;

        #endregion

        #region Page Lifecycle
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.Title = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.PreviewPage_Title;
            GetScript();
        }
        #endregion

        protected void GetScript()
        {
            // Script stays empty when there is no current list item, and nothing else on the page
            // changes in that case.
            Script = string.Empty;

            if (Microsoft.SharePoint.SPContext.Current.ListItem != null)
            {
                this.Title = string.Format("{0} - {1}", this.Title, SPContext.Current.ListItem.File.Name);
                string fileUrl = string.Format("{0}/{1}", SPContext.Current.Web.Url, SPContext.Current.ListItem.File.Url);
                // The extension is the text after the last dot, compared in lower case, so
                // "Report.PDF" counts as pdf. A name with no dot gives index -1, and the whole
                // name is compared.
                var index = SPContext.Current.ListItem.File.Name.LastIndexOf('.');
                if (SPContext.Current.ListItem.File.Name.Substring(index + 1).ToLower() == "pdf")
                {
                    // PDFs are fetched through the handler's GetPdfStream command, addressed by
                    // list ID and item ID, instead of through the file URL.
                    fileUrl = string.Format("{0}{1}{2}{3}",
                        SPContext.Current.Web.Url,
                        "/_layouts/15/ElriFen.ListManagement.BatchEdit/ActionHandler.aspx?List=",
                        SPContext.Current.List.ID,
                        "&ID=" + SPContext.Current.Item.ID +"&command=GetPdfStream" );
                    // Doubled braces become literal braces in string.Format. The embed call opens
                    // the PDF fitted to width, with the navigation panes, toolbar and status bar
                    // turned off.
                    Script = string.Format(@"var pdf = new PDFObject({{ url: '{0}', pdfOpenParams: {{ navpanes: 0, toolbar: 0, statusbar: 0, view: 'FitH' }} }}).embed();", fileUrl);
                }
                else
                {
                    imgDiv.Visible = true;
                    perviewImg.Src = fileUrl;
                }
            }
        }
    }
}
