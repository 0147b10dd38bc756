/*
 * Base for SharePoint layouts pages that lays down a fixed lifecycle and exposes virtual hooks for
 * subclasses to override, each empty or permissive by default. On an unhandled error, the page
 * writes the error with ErrorWriter and transfers to the SharePoint error page. Pre-load checks
 * permissions and then manages the license. Pre-render calls the build, script, resource, style
 * and visibility hooks in a fixed order.
 */
using System;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using ElriFen.Common;

namespace ElriFen.SharePoint
{
    public class PageBase : LayoutsPageBase
    {
        /// <summary>
        /// The error is read from Context.Error before ClearError is called, because clearing it
        /// would leave nothing to write.
        /// </summary>
        protected override void OnError(EventArgs e)
        {
            base.OnError(e);

            ErrorWriter errWriter = new ErrorWriter(ErrorStyle.Link);
            errWriter.Write(this.Context.Error);
            SPUtility.TransferToErrorPage(errWriter.ToString());
            this.Context.ClearError();
        }

        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            // A failing check sends the user to the access denied page before ManageLicense is
            // reached in this method.
            if (!CheckUserPermissions())
            {
                UrlRedirector.RedirectToAccessDeniedPage();
            }
            ManageLicense();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after the base pre-render, in this order, on every request that renders.
            BuildPageNavigator();
            BuildSiteMap();
            RegisterScript();
            SetPageResource();
            SetControlStyle();
            SetControlVisibility();
        }

        /// <summary>
        /// The default allows every user, and subclasses return false to deny access.
        /// </summary>
        protected virtual bool CheckUserPermissions()
        {
            return true;
        }

        protected virtual void ManageLicense()
        {
        }

        protected virtual void BuildPageNavigator()
        {
        }

        /// <summary>Hook for pages with a site map path control: they add their nodes here (before rendering).</summary>
        protected virtual void BuildSiteMap()
        {
        }

        protected virtual void RegisterScript()
        {
        }

        protected virtual void SetControlVisibility()
        {
        }

        protected virtual void SetControlStyle()
        {
        }

        protected void SetContentPlaceHolder(string id, string text)
        {
            System.Web.UI.WebControls.Literal literal = new System.Web.UI.WebControls.Literal();
            literal.Text = text;
            SetContentPlaceHolder(id, literal);
        }

        /// <summary>
        /// Replaces all existing content of the master page control with this id. Nothing happens
        /// when there is no master page or no control with that id.
        /// </summary>
        protected void SetContentPlaceHolder(string id, System.Web.UI.Control control)
        {
            if (this.Master != null)
            {
                System.Web.UI.Control contentPlace = this.Master.FindControl(id);
                if (contentPlace != null)
                {
                    contentPlace.Controls.Clear();
                    contentPlace.Controls.Add(control);
                }
            }
        }

        protected virtual void SetPageResource()
        {
        }
    }
}
