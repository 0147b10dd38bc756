/*
 * Base class for workflow association pages. OnInit reads the request parameters into fields that
 * describe several things: the workflow template, the target (a list, a site content type, or a
 * content type on a list), any association being edited, and the task and history lists. A
 * subclass supplies CollectAssociationData and calls Submit or Cancel. Submit first creates any
 * task or history list marked as new. It then creates or updates the association on the chosen
 * target, copying the name, start options, data and lists onto it, and redirects to WrkSetng.aspx
 * for the same target. Submit, Cancel and GetRedirectUrl all read the fields OnInit set, so OnInit
 * must run first.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.WebControls.WebParts;
using System.Security;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Administration;

namespace ElriFen.SharePoint
{
    public abstract class AssociationPageBase : PageBase
    {
        protected string workflowAssociationName = string.Empty;
        protected string newTaskListName = string.Empty;
        protected string newHistoryListName = string.Empty;

        protected Guid workflowTemplateId;
        protected SPWorkflowTemplate workflowTemplate;
        protected bool workflowAssociationExists;
        /// <summary>
        /// True only when the UpdateLists parameter is exactly "TRUE"; any other value, or no
        /// value, leaves it false.
        /// </summary>
        protected bool updateContentTypesOnLists;

        /// <summary>
        /// Chosen in OnInit: no ctype gives List; ctype without List gives ContentType; ctype with
        /// List gives ContentTypeOnList.
        /// </summary>
        protected AssociationType associationType;

        protected Guid listId;
        protected SPList list;

        protected SPContentTypeId contentTypeId;
        protected SPContentType contentType;

        protected SPWorkflowAssociation workflowAssociation;
        protected Guid workflowAssociationId;

        /// <summary>
        /// Set when the TaskList parameter starts with 'z', or when a site content type's task list
        /// title cannot be resolved; SubmitWithoutRedirect then creates a list named
        /// newTaskListName.
        /// </summary>
        protected bool newTaskListRequired;
        protected bool newHistoryListRequired;

        protected SPList taskList;
        protected SPList historyList;

        /// <summary>
        /// Supplied by the subclass. Its string becomes AssociationData each time an association is
        /// created or updated, after the name and start flags have been copied.
        /// </summary>
        protected abstract string CollectAssociationData();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.workflowAssociationName = Request.Params["WorkflowName"];
            this.workflowTemplateId = new Guid(Request.Params["WorkflowDefinition"]);
            this.workflowTemplate = Web.WorkflowTemplates[workflowTemplateId];

            // A non-empty GuidAssoc means an existing association is being edited rather than a
            // new one added.
            if (!string.IsNullOrEmpty(Request.Params["GuidAssoc"]))
            {
                this.workflowAssociationExists = true;
                this.workflowAssociationId = new Guid(Request.Params["GuidAssoc"]);
            }
            this.updateContentTypesOnLists = Request.Params["UpdateLists"] == "TRUE";

            // The list is resolved only when List is given. A null list later separates a site
            // content type from a content type on a list.
            if (!string.IsNullOrEmpty(Request.Params["List"]))
            {
                this.listId = new Guid(Request.Params["List"]);
                this.list = Web.Lists[listId];
            }

            // Without ctype the association belongs to the list itself, so an existing one is
            // looked up in the list's WorkflowAssociations.
            if (string.IsNullOrEmpty(Request.Params["ctype"]))
            {
                this.associationType = AssociationType.List;
                if (this.workflowAssociationExists)
                {
                    this.workflowAssociation = list.WorkflowAssociations[workflowAssociationId];
                }
            }
            else
            {
                contentTypeId = new SPContentTypeId(Request.Params["ctype"]);
                // With no list, the content type comes from the web's available content types;
                // otherwise the list's own copy of the content type is used.
                if (list == null)
                {
                    associationType = AssociationType.ContentType;
                    contentType = Web.AvailableContentTypes[contentTypeId];
                }
                else
                {
                    associationType = AssociationType.ContentTypeOnList;
                    contentType = list.ContentTypes[contentTypeId];
                }

                if (workflowAssociationExists)
                {
                    workflowAssociation = contentType.WorkflowAssociations[workflowAssociationId];
                }
            }

            string taskListParam = Request.Params["TaskList"];

            // A leading 'z' marks a list to be created; the rest is its name, so "zTasks" gives a
            // new list called "Tasks".
            if (taskListParam[0] == 'z')
            {
                this.newTaskListRequired = true;
                this.newTaskListName = taskListParam.Substring(1);
            }
            else
            {
                // For a site content type the parameter is a list title. If the lookup throws, the
                // whole value (nothing stripped) becomes the name of a new list. Other targets
                // pass a list id, parsed as a Guid.
                if (associationType == AssociationType.ContentType)
                {
                    try
                    {
                        taskList = Web.Lists[taskListParam];
                    }
                    catch (Exception)
                    {
                        newTaskListRequired = true;
                        newTaskListName = taskListParam;
                    }
                }
                else
                {
                    taskList = Web.Lists[new Guid(taskListParam)];
                }
            }

            string historyListParam = Request.Params["HistoryList"];

            // Same rules as the task list: 'z' prefix means a new list, a title for site content
            // types, a Guid otherwise.
            if (historyListParam[0] == 'z')
            {
                this.newHistoryListRequired = true;
                this.newHistoryListName = historyListParam.Substring(1);
            }
            else
            {
                if (associationType == AssociationType.ContentType)
                {
                    try
                    {
                        historyList = Web.Lists[historyListParam];
                    }
                    catch (Exception)
                    {
                        this.newHistoryListRequired = true;
                        this.newHistoryListName = historyListParam;
                    }
                }
                else
                {
                    historyList = Web.Lists[new Guid(historyListParam)];
                }
            }
        }

        /// <summary>
        /// Lists are created before any association is built, because every branch below reads
        /// taskList and historyList.
        /// </summary>
        protected void SubmitWithoutRedirect()
        {
            if (newTaskListRequired)
            {
                // Lists.Add takes title, description and template and returns the new id. The list
                // object is then fetched by that id.
                Guid id = Web.Lists.Add(this.newTaskListName, this.newTaskListName, SPListTemplateType.Tasks);
                this.taskList = Web.Lists[id];
            }

            if (newHistoryListRequired)
            {
                Guid id = Web.Lists.Add(this.newHistoryListName, this.newHistoryListName, SPListTemplateType.WorkflowHistory);
                this.historyList = Web.Lists[id];
            }

            switch (this.associationType)
            {
                // An existing association is refreshed from the form and written back. A new one
                // is created, filled in, and replaced by the instance AddWorkflowAssociation
                // returns.
                case AssociationType.List:
                    if (this.workflowAssociationExists)
                    {
                        this.UpdateWorkflowAssociation();
                        this.list.UpdateWorkflowAssociation(this.workflowAssociation);
                    }
                    else
                    {
                        this.workflowAssociation = SPWorkflowAssociation.CreateListAssociation(this.workflowTemplate, this.workflowAssociationName, this.taskList, this.historyList);
                        this.UpdateWorkflowAssociation();
                        this.workflowAssociation = this.list.AddWorkflowAssociation(this.workflowAssociation);
                    }
                    break;
                case AssociationType.ContentType:
                    if (this.workflowAssociationExists)
                    {
                        this.UpdateWorkflowAssociation();
                        this.contentType.UpdateWorkflowAssociation(this.workflowAssociation);
                        // Pushes the site content type's associations down to the lists that use
                        // it, for both the edit and the add path.
                        if (this.updateContentTypesOnLists)
                        {
                            //propagate to all lists using the content type
                            this.contentType.UpdateWorkflowAssociationsOnChildren(true, true, true);
                        }
                    }
                    else
                    {
                        // Site content type associations take the task and history lists by title
                        // rather than as list objects.
                        this.workflowAssociation = SPWorkflowAssociation.CreateSiteContentTypeAssociation(this.workflowTemplate, this.workflowAssociationName, this.taskList.Title, this.historyList.Title);
                        this.UpdateWorkflowAssociation();
                        this.workflowAssociation = this.contentType.AddWorkflowAssociation(this.workflowAssociation);
                        if (this.updateContentTypesOnLists)
                        {
                            //propagate to all lists using the content type
                            this.contentType.UpdateWorkflowAssociationsOnChildren(true, true, true);
                        }
                    }
                    break;
                // Same create-or-update pattern as a list, but stored on the list's content type,
                // with no propagation step.
                case AssociationType.ContentTypeOnList:
                    if (this.workflowAssociationExists)
                    {
                        this.UpdateWorkflowAssociation();
                        this.contentType.UpdateWorkflowAssociation(this.workflowAssociation);
                    }
                    else
                    {
                        this.workflowAssociation = SPWorkflowAssociation.CreateListContentTypeAssociation(this.workflowTemplate, this.workflowAssociationName, this.taskList, this.historyList);

                        this.UpdateWorkflowAssociation();
                        this.workflowAssociation = this.contentType.AddWorkflowAssociation(this.workflowAssociation);
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves first, so the redirect happens only if SubmitWithoutRedirect completes without
        /// throwing.
        /// </summary>
        protected void Submit()
        {
            SubmitWithoutRedirect();
            SPUtility.Redirect(GetRedirectUrl(), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        /// <summary>
        /// Leaves without saving anything, going back to the same settings page Submit returns to.
        /// </summary>
        protected void Cancel()
        {
            SPUtility.Redirect(GetRedirectUrl(), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        /// <summary>
        /// Copies the form values onto workflowAssociation, so the association must already exist.
        /// Each checkbox counts as set only when its posted value is "ON"; an absent field gives
        /// false.
        /// </summary>
        private void UpdateWorkflowAssociation()
        {
            this.workflowAssociation.Name = this.workflowAssociationName;
            this.workflowAssociation.AutoStartCreate = Request["AutoStartCreate"] == "ON";
            this.workflowAssociation.AutoStartChange = Request["AutoStartChange"] == "ON";
            this.workflowAssociation.AllowManual = Request["AllowManual"] == "ON";

            this.workflowAssociation.AssociationData = CollectAssociationData();

            // The lists are compared by title, and a list is reassigned only when its title
            // differs from the one recorded on the association.
            if (this.workflowAssociation.TaskListTitle != this.taskList.Title)
            {
                this.workflowAssociation.SetTaskList(this.taskList);
            }

            if (this.workflowAssociation.HistoryListTitle != this.historyList.Title)
            {
                this.workflowAssociation.SetHistoryList(this.historyList);
            }
        }

        /// <summary>
        /// Builds a URL relative to the layouts folder for the current target. For example, a list
        /// association gives "WrkSetng.aspx?List=" followed by the list Guid. An unmatched type
        /// gives an empty string.
        /// </summary>
        protected string GetRedirectUrl()
        {
            string url = string.Empty;
            switch (this.associationType)
            {
                case AssociationType.List:
                    url = string.Format("WrkSetng.aspx?List={0}", listId);
                    break;
                case AssociationType.ContentType:
                    url = string.Format("WrkSetng.aspx?ctype={0}", contentTypeId);
                    break;
                case AssociationType.ContentTypeOnList:
                    url = string.Format("WrkSetng.aspx?List={0}&ctype={1}", listId, contentTypeId);
                    break;
            }
            return url;
        }
    }
}
