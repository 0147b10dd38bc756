/*
 * Makes sure a SharePoint web has a task list for workflows and that a task list carries a given
 * content type. EnsureTaskList records the web's and site's ids, then runs the creation step under
 * elevated privileges, where the site and web are reopened from those ids. The static helpers work
 * only on objects the caller passes in.
 */
using System;
using Microsoft.SharePoint;
using System.Collections.Generic;

namespace ElriFen.Workflow.Common
{
    public class WorkflowTaskList
    {
        private SPWeb parentWeb;
        // Remember the site and web because SPWeb and SPSite can be disposed by the framework (if from SPContext).
        private Guid siteId;
        private Guid webId;

        public static void EnsureTaskListContentType(SPWeb web, SPContentTypeCollection tasklistContentTypes, SPContentTypeId contentTypeId)
        {
            try
            {
                // A list's copy of a site content type has an id whose parent is the site type's
                // id. When the best match's parent differs, the requested type is not yet
                // attached, so it is added from the web's available types. Any exception is
                // swallowed, so the caller gets no sign of failure.
                if (tasklistContentTypes.BestMatch(contentTypeId).Parent != contentTypeId)
                {
                    //get just this one
                    SPContentType parentContentType = web.AvailableContentTypes[contentTypeId];
                    tasklistContentTypes.Add(parentContentType);
                }
            }
            catch { }
        }

        public static List<SPList> GetAllTaskLists(SPWeb web)
        {
            List<SPList> matchingLists = new List<SPList>();

            foreach (SPList list in web.Lists)
            {
                // Returns an empty list when the web has no list built on the Tasks template.
                if (list.BaseTemplate == SPListTemplateType.Tasks)
                {
                    matchingLists.Add(list);
                }
            }

            return matchingLists;
        }


        public WorkflowTaskList(SPWeb web)
        {
            parentWeb = web;
        }

        public void EnsureTaskList()
        {
            // The ids must be stored before elevation because the delegate reads them, and objects
            // that use elevated rights have to be opened inside the delegate.
            this.webId = this.parentWeb.ID;
            this.siteId = this.parentWeb.Site.ID;
            SPSecurity.CodeToRunElevated elevatedDelegate = new SPSecurity.CodeToRunElevated(EnsureWorkflowTaskListRunElevated);
            SPSecurity.RunWithElevatedPrivileges(elevatedDelegate);
        }


        private void EnsureWorkflowTaskListRunElevated()
        {
            using (SPSite elevatedSite = new SPSite(siteId))
            {
                using (SPWeb spElevatedWeb = elevatedSite.OpenWeb(webId))
                {
                    // Lets the list be added even on a GET request. It is reset once the work is
                    // done.
                    spElevatedWeb.AllowUnsafeUpdates = true;
                    SPListCollection spElevatedListCollection = spElevatedWeb.Lists;

                    // A list is created only when none exists, so repeated calls add nothing. If
                    // adding "Tasks" throws, for example because that title is taken, a second
                    // title is tried; an error there propagates to the caller.
                    if (GetAllTaskLists(spElevatedWeb).Count == 0)
                    {
                        try
                        {
                            spElevatedListCollection.Add("Tasks", string.Empty, SPListTemplateType.Tasks);
                        }
                        catch
                        {
                            spElevatedListCollection.Add("ElriFenTasks", string.Empty, SPListTemplateType.Tasks);
                        }
                    }
                    
                    spElevatedWeb.AllowUnsafeUpdates = false;
                }
            }
        }
    }
}
