/*
 * Removes broken event receiver registrations from lists across the current site collection and
 * streams its progress to the browser as it goes. Render first sends the normal page output and a
 * starting message. Then, inside SecurityUtility.RunWithoutAccessDenied, it opens each web that
 * WebUtility.GetAllCanOpenWebIds returns for the current user and scans every list the user can
 * manage. ClearEventDefinitionsForList deletes each receiver that IsErrorEventReceiver flags; a
 * receiver is flagged when its assembly name starts with one of two prefixes and that assembly
 * cannot be loaded. Each output line is flushed at once and extends the script timeout by one
 * second.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Reflection;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;

namespace ElriFen.PermissionBoost
{
    public class ClearEventHandlerApplyForm : PageBase
    {
        /// <summary>
        /// Only receivers whose assembly names start with one of these two prefixes are ever
        /// considered for deletion.
        /// </summary>
        private static readonly string RentanorPrefix = "Rentanor";
        private static readonly string ElriFenPrefix = "ElriFen";
        /// <summary>
        /// Holds the assembly names already found unloadable during this request, so each such name
        /// goes through Assembly.Load only once.
        /// </summary>
        private Dictionary<string, string> errorEvents = new Dictionary<string, string>();
        public static readonly string PageName = "ClearEventHandlerApplyForm.aspx";
        protected Literal PageTitle;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // With buffering on, output reaches the client at the explicit Flush calls below.
            Response.Buffer = true;
            Response.Expires = 0;
            this.PageTitle.Text = "Clear Event Handlers";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Starts the timeout at 360 seconds; DisplayMessage adds one second per message, so
            // 100 messages allow 460 seconds.
            Server.ScriptTimeout = 360;
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The page markup is written before the scan begins, and all progress text is appended
            // after it in the same response.
            base.Render(writer);
            string htmlBuff = "                                                                                                    ";
            this.Response.Write(htmlBuff);
            this.DisplayMessage("Prepare to clear event handlers in current site collection.");
            this.Response.Write(htmlBuff);
            // Sends the page and the first message before the long scan starts.
            this.Response.Flush();
            SecurityUtility.RunWithoutAccessDenied(delegate()
            {
                List<Guid> webIds = WebUtility.GetAllCanOpenWebIds(this.Site.ID, Web.CurrentUser);
                foreach (Guid webId in webIds)
                {
                    using (SPWeb web = Site.OpenWeb(webId))
                    {
                        for (int i = 0; i < web.Lists.Count; i++)
                        {
                            SPList list = web.Lists[i];
                            // Lists the user cannot manage are skipped without any message.
                            if (list.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                            {
                                ClearEventDefinitionsForList(list);
                            }
                        }
                    }
                }
            });
        }

        private void DisplayMessage(string message)
        {
            // Encodes the text first, then turns line breaks into line-break tags and spaces into
            // non-breaking space entities, so indentation such as the four spaces before "delete
            // Event" survives in the page.
            string htmlStr = SPHttpUtility.HtmlEncode(message).Replace("\r\n", "<br>").Replace("\n", "<br>").Replace(" ", "&nbsp;");
            this.Response.Write(string.Format("<span style=\"font-size: 8pt\">{0}</span><br>", htmlStr));
            this.Response.Flush();
            Server.ScriptTimeout += 1;
        }

        private void ClearEventDefinitionsForList(SPList list)
        {
            this.DisplayMessage(string.Format("Clear error event recevier in List: {0}", GetListPath(list)));
            for (int i = 0; i < list.EventReceivers.Count; i++)
            {
                SPEventReceiverDefinition definition = list.EventReceivers[i];
                if (IsErrorEventReceiver(definition))
                {
                    this.DisplayMessage(string.Format("    delete Event(Name: {0}, Type:{1}, Assebly:{2})", definition.Name, Enum.GetName(typeof(SPEventReceiverType), definition.Type), definition.Assembly));
                    // Unsafe updates are switched on only around the single Delete call.
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    definition.Delete();
                    list.ParentWeb.AllowUnsafeUpdates = false;
                    // Deleting shrinks EventReceivers, so the index steps back to revisit the slot
                    // now holding the next receiver; deleting at index 2 of 5 leaves 4 entries,
                    // and the next pass checks index 2 again.
                    i--;
                }
            }
        }

        private bool IsErrorEventReceiver(SPEventReceiverDefinition eventReceiver)
        {
            bool result = false;
            string assemblyName = eventReceiver.Assembly;
            // Receivers from any other assembly return false without any attempt to load them.
            if (assemblyName.StartsWith(RentanorPrefix) || assemblyName.StartsWith(ElriFenPrefix))
            {
                if (errorEvents.ContainsKey(assemblyName))
                {
                    result = true;
                }
                else
                {
                    try
                    {
                        Assembly assembly = Assembly.Load(assemblyName);
                        // A null assembly counts as broken, and a load that throws is treated the
                        // same way in the catch below.
                        result = assembly == null;
                    }
                    catch (Exception)
                    {
                        result = true;
                    }
                }
            }
            // Records newly found failures so later receivers from the same assembly are caught by
            // the ContainsKey check above.
            if (result && !errorEvents.ContainsKey(assemblyName))
            {
                errorEvents.Add(assemblyName, assemblyName);
            }
            return result;
        }

        private string GetListPath(SPList list)
        {
            List<string> pathNames = new List<string>();
            // The path is read under elevated privileges through a new SPSite, so parent webs are
            // opened with the elevated account rather than the current user.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(list.ParentWeb.Site.ID))
                {
                    SPList currentList = null;
                    using (SPWeb web = site.OpenWeb(list.ParentWeb.ID))
                    {
                        currentList = web.Lists[list.ID];
                        pathNames.Add(currentList.Title);

                    }
                    SPWeb parentWeb = currentList.ParentWeb;
                    // Walks up from the list's web, putting each title in front, until it reaches
                    // the root web; a list Tasks in web Team under root Home yields "Home -> Team
                    // -> Tasks". A list in the root web skips the loop and gets only the root
                    // title before its own.
                    while (!parentWeb.ID.Equals(site.RootWeb.ID))
                    {
                        pathNames.Insert(0, parentWeb.Title);
                        SPWeb oldWeb = parentWeb;
                        parentWeb = parentWeb.ParentWeb;
                        oldWeb.Close();
                    }
                    parentWeb.Close();
                    pathNames.Insert(0, site.RootWeb.Title);
                }
            });
            return string.Join(" -> ", pathNames.ToArray());
        }

        /// <summary>
        /// Repeats the web and list scan from Render, without the RunWithoutAccessDenied wrapper.
        /// </summary>
        private void av()
        {
            List<Guid> webIds = WebUtility.GetAllCanOpenWebIds(this.Site.ID, Web.CurrentUser);
            foreach (Guid webId in webIds)
            {
                using (SPWeb web = Site.OpenWeb(webId))
                {
                    for (int i = 0; i < web.Lists.Count; i++)
                    {
                        SPList list = web.Lists[i];
                        if (list.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                        {
                            ClearEventDefinitionsForList(list);
                        }
                    }
                }
            }
        }
    }
}
