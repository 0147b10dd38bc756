using System;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.Web.CommandUI;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Publishing.WebControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Publishing.Internal.ContentLink;

namespace ElriFen.Workflow.Designer
{
    /// <summary>
    /// Support UIv4 Ribbon on Sharepoint 2010 pages 
    /// </summary>
    public class RibbonLayoutsBase : Microsoft.SharePoint.WebControls.LayoutsPageBase
    {
        /// <summary>
        /// Pages on a pre-v4 web are switched to UI version 4 and the ribbon is shown;
        /// restoreUIVersion puts the old version back afterward.
        /// </summary>
        public static void ForceV4UIMode(Page page, SPRibbon current, Type pageType, Boolean restoreUIVersion)
        {
            if (current != null)
            {
                //Change the web UIVersion and enable the ribbon
                if (SPContext.Current.Web.UIVersion < 4)
                {
                    int CurUIVersion = SPContext.Current.Web.UIVersion;
                    // Any failure while switching is ignored so the page still loads, and the
                    // finally block restores the version either way.
                    try
                    {
                        SPContext.Current.Web.UIVersion = 4; //Switch to UIv4
                        //Ensure the ribbon is visible - force adding it into the ribbon holder / panel
                        current.CommandUIVisible = true;

                        //Fix the UIv4 state... Remove unecessary UI changes
                        page.ClientScript.RegisterStartupScript(pageType, "RemoveUIPreviewStatus", "removeStatus(statusId);", true);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (restoreUIVersion)
                        {
                            SPContext.Current.Web.UIVersion = CurUIVersion; //restore UIver
                        }
                    }
                }
                else
                {
                    //Ensure the ribbon is visible - force adding it into the ribbon holder / panel
                    current.CommandUIVisible = true;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // restoreUIVersion is false, so the web stays at version 4 for the rest of this
            // request.
            ForceV4UIMode(Page, SPRibbon.GetCurrent(Page), this.GetType(), false);
        }

        protected override void OnPreInit(EventArgs e)
        {
            //Determine if the MasterPageFile should be switched to V4 one...
            if (SPContext.Current.Web.UIVersion < 4)
            {
                Page.MasterPageFile = SPUtility.ReplaceEmbeddedPrefixedUrlsWithServerRelativeUrls("/_layouts/v4.master");
            }
            //Execute the base method
            base.OnPreInit(e);
        }
    }
}
