using System;
using System.Web;
using ElriFen.EnterpriseSolution.DAL;

namespace ElriFen.EnterpriseSolution
{
    /// <summary>The site's start: the product database (ELRIFEN_DB) is opened once, before the first request.</summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            DatabaseStarter.Initialize();
        }
    }
}
