/*
 * During PreRender, registers a client script block that creates the ElriFen.ListManagement
 * namespace without overwriting existing objects and sets its IsMOSS flag.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.Core;
using ElriFen.ListManagement.Core.Utils;


namespace ElriFen.ListManagement.Ribbon
{
    internal class ScriptRegister : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            RegisterJavaScript();
        }


        private void RegisterJavaScript()
        {
            string webUrl = SPContext.Current.Web.ServerRelativeUrl.TrimEnd('/');
            string jsVar = "window.ElriFen=window.ElriFen || {};ElriFen.ListManagement = ElriFen.ListManagement || {};";
            // Boolean.ToString gives "True" or "False", so lowercasing produces a valid JavaScript
            // literal.
            jsVar += string.Format("ElriFen.ListManagement.IsMOSS = {0};", IsMOSS().ToString().ToLower());
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "RibbonRegisterJsVar", jsVar, true);
        }

        private bool IsMOSS()
        {
            SPFeatureDefinitionCollection webAppFeatures=SPContext.Current.Site.WebApplication.Farm.FeatureDefinitions;

            // True only when the farm has both the "OssNavigation" and "Publishing" feature
            // definitions.
            return webAppFeatures["OssNavigation"] != null && webAppFeatures["Publishing"] != null;
        }

    }
}
