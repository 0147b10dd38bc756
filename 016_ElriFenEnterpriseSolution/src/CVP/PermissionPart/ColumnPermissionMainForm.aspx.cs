/*
 * Renders a list's column permission page from a list Id alone. Page_Load walks every web
 * application, site collection and web of the local farm until a web holds a list with that Id. It
 * then builds the query naming that site, web and list, fills the title and the add link, binds
 * one repeater row per stored part, and returns. If no web has the list, it answers 404. The two
 * managers must be resolved in InitResource before Page_Load runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.CVP.SystemInterface.ResourceModule;
using ElriFen.EnterpriseSolution.Core;

namespace ElriFen.EnterpriseSolution.CVP.PermissionPart
{
    /// <summary>
    /// The column permission settings of one list (CVP/PermissionPart/ColumnPermissionMainForm.aspx?List={id}), where the
    /// part editor (ColumnPermissionPart.aspx) returns: the list's parts, each a link to its editor, and a link to add one.
    /// The link names the list alone, so the list is looked up in the farm's site collections.
    /// </summary>
    public partial class ColumnPermissionMainForm : BasePage
    {
        protected Literal TitleLiteral;
        protected Repeater PartRepeater;
        protected HyperLink AddPartHyperLink;

        private IColumnPermissionManager ColumnPermissionManager { get; set; }
        private ICVPResourceManager CVPResourceManager { get; set; }

        protected override void InitResource()
        {
            // Both managers come from the application's IoC container; the as cast leaves null if
            // the registered object is of another type.
            ColumnPermissionManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.ColumnPermissionManager] as IColumnPermissionManager;
            CVPResourceManager = IocContext.GetInstance(Server).ApplicationContext[IocParams.CVPResourceManager] as ICVPResourceManager;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or malformed List parameter throws here, before any site is opened.
            Guid listId = new Guid(Request.QueryString["List"]);
            Dictionary<string, string> resources = CVPResourceManager.GetResources();
            foreach (SPWebApplication application in SPFarm.Local.WebApplications)
            {
                foreach (SPSite site in application.Sites)
                {
                    // Each site and web the enumerations create is disposed on leaving its block,
                    // also on the early return below.
                    using (site)
                    {
                        foreach (SPWeb web in site.AllWebs)
                        {
                            using (web)
                            {
                                // The first web found in enumeration order wins; every web before
                                // it has all its lists walked.
                                SPList list = web.Lists.Cast<SPList>().FirstOrDefault(l => l.ID == listId);
                                if (list == null)
                                    continue;
                                string query = string.Format("Site={0}&Web={1}&List={2}", site.ID, web.ID, listId);
                                // The list title is user text, so it is HTML-encoded before going
                                // into the Literal, which renders it raw.
                                TitleLiteral.Text = HttpUtility.HtmlEncode(string.Format("{0}: {1}", list.Title, resources["PermissionSettingsTitle"]));
                                AddPartHyperLink.Text = resources["AddPermissionPart"];
                                AddPartHyperLink.NavigateUrl = "ColumnPermissionPart.aspx?" + query;
                                // The manager returns the parts as JSON text, which is turned back
                                // into objects here.
                                var parts = new JavaScriptSerializer().Deserialize<List<ColumnPermissionConfPartEx>>(ColumnPermissionManager.GetAllColumnPermissionParts(site.ID, web.ID, listId));
                                // Each row gets the part's name, its enabled flag and an editor
                                // link that appends &ID={part id} to the shared query, so the
                                // editor learns site, web, list and part.
                                PartRepeater.DataSource = parts.Select(part => new { part.Name, part.Enabled, Url = "ColumnPermissionPart.aspx?" + query + "&ID=" + part.Id });
                                PartRepeater.DataBind();
                                return;
                            }
                        }
                    }
                }
            }
            throw new HttpException(404, "The list " + listId + " does not exist.");
        }
    }
}
