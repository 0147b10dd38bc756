/*
 * Registers the site's ActiveX rendering script on list pages that are to show a grid. A
 * ShowInGrid query value always decides; only when ShowInGrid is absent does a current view of
 * type grid trigger the script.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint;

namespace ElriFen.CrossSiteLookup
{
    public class SiteActionAddPoint : SPControl
    {
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            Internal_OnPreRender();
        }

        #region private

        private void Internal_OnPreRender()
        {
            if (SPContext.Current.List != null)
            {
                string showInGrid = Page.Request.QueryString["ShowInGrid"];
                bool fromGridView = false;
                // Any exception while reading the view context leaves fromGridView false.
                try
                {
                    fromGridView = SPContext.Current.ViewContext != null
                        && SPContext.Current.ViewContext.View != null
                        && SPContext.Current.ViewContext.View.Type.Equals("grid", System.StringComparison.OrdinalIgnoreCase);
                }
                catch
                { }

                // ShowInGrid=false suppresses the script even inside a grid view.
                if ((showInGrid != null && showInGrid.Equals("true", StringComparison.OrdinalIgnoreCase))
                    || (showInGrid == null && fromGridView))
                {
                    CustomFieldUtility.RegisterScriptToRenderActiveX(SPContext.Current.Site, Page);
                }
            }
        }

        #endregion private
    }
}
