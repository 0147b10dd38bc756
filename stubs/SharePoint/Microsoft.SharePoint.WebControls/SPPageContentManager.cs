// Stand-in for Microsoft.SharePoint.WebControls.SPPageContentManager, which no registry serves:
// registers scripts on the page (startup scripts and statements run when the form is submitted).
using System;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public static partial class SPPageContentManager
    {
        public static void RegisterStartupScript(Page page, Type type, string key, string script)
        {
            page.ClientScript.RegisterStartupScript(type, key, script, true);
        }

        public static void RegisterOnSubmitStatement(Page page, Type type, string key, string script)
        {
            page.ClientScript.RegisterOnSubmitStatement(type, key, script);
        }
    }
}
