/*
 * Serves the workflow designer's AJAX calls. Page_Load reads the "_method" request value and
 * checks the caller's rights on the target list. excuteMethod then invokes the public method of
 * that name by reflection, binds each parameter from the form field of the same name, and writes
 * the ReturnValue as JSON. The handlers load, change and save workflow definitions in
 * WorkflowRepository, keyed by workflow ID and a VersionType (Draft, Release, Modify, Published).
 * Edits go to the Draft. SaveWorkflow copies the Draft to Release or Modify, and PublishWorkflow
 * writes that copy into SharePoint as XOML plus a wfconfig file, associates it with the list, and
 * marks it Published.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Workflow.Adapter;
using ElriFen.Workflow.Ajax;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Runtime;
using Activity = ElriFen.Workflow.Model.Activity;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class AjaxHandler : LayoutsPageBase
    {
        /// <summary>
        /// Holds resource keys for localized texts that this page looks up through
        /// ProjectGlobal.ResourceManager, so the key strings are kept in one place.
        /// </summary>
        private class ResourceKey
        {
            /// <summary>
            /// Key of the localized access-denied message. ValidatePermission uses it when the list
            /// ID is missing, and checkPermission uses it when the user lacks the needed right.
            /// </summary>
            public static readonly string AccessDenid = "WorkflowDesigner_AccessDenied";
        }

        /// <summary>
        /// Name of the folder created under the workflow folder. PublishWorkflow and
        /// RemoveSharePointWorkflow both build the path WorkflowFolder / this name / list GUID in
        /// "N" format / workflow name, so the two must agree for removal to find what publishing
        /// wrote.
        /// </summary>
        private static readonly string ElriFenWorkflowFolderName = "ElriFenWorkflows";

        #region Page_Load

        /// <summary>
        /// Entry point of every AJAX request. The whole handling runs under elevated privileges, so
        /// repository and SharePoint calls are not limited by the caller's own rights; the explicit
        /// permission check below is what restricts access.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                this.Response.Clear();
                // Name of the handler method to invoke; it must match a public method of this
                // class that carries ReturnTypeAttribute, otherwise excuteMethod writes nothing.
                string method = Request["_method"];
                string listId = Request.Form["listID"];
                // Permission is validated for every request, even for the exempt methods below,
                // because the check's result is needed before the method can be chosen.
                ReturnValue validatePermissionObject = ValidatePermission(listId);
                // The cast relies on ValidatePermission always leaving a bool in result: it starts
                // at false, and checkPermission either sets a bool or throws, which keeps the
                // false.
                bool hasPermission = (bool) validatePermissionObject.result;
                // These three methods run without list rights. Every other method runs only when
                // the user holds AddAndCustomizePages on the list (or lists) found by
                // ValidatePermission.
                if (String.Equals(method, "GetResourceByName", StringComparison.CurrentCultureIgnoreCase) || String.Equals
                    (method, "Check_Int32", StringComparison.CurrentCultureIgnoreCase) || String.Equals(method, "FireTimerEvent", StringComparison.CurrentCultureIgnoreCase) || hasPermission)
                {
                    excuteMethod(method);
                }
                else if (validatePermissionObject.hasError)
                {
                    WriteJson(validatePermissionObject);
                }

                // Ends the response so that only the text written above reaches the client, and
                // none of the page's normal markup.
                this.Response.End();
            });
        }

        #endregion Page_Load

        #region Ajax Method

        /// <summary>
        /// Returns every designer UI text as key/value pairs, so the client can load all its
        /// localized strings in one call. It is exempt from the permission check.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue GetResourceByName(string resourceName)
        {
            var returnValue = new ReturnValue();

            try
            {
                // Each pair holds a resource key from the array below and its text from the core
                // resource manager; the order of the result follows the array.
                var resourceValues = new List<KeyValueInstance<string, string>>();
                var resourceKeys = new[]
                                   {
                                       "WorkflowDesigner_ConfigureActivity",
                                       "WorkflowDesigner_confirmDelete",
                                       "WorkflowDesigner_confirmCreate",
                                       "WorkflowDesigner_cinfirmDeleteActivity",
                                       "WorkflowDesigner_deleteActivity",
                                       "WorkflowDesigner_deleteActivityField",
                                       "WorkflowDesigner_fieldDeleteWF",
                                       "WorkflowDesigner_initComplete",
                                       "WorkflowDesigner_tipPublishSuccessful",
                                       "WorkflowDesigner_tipPublishFailed",
                                       "WorkflowDesigner_VariablesSettings",
                                       "WorkflowDesigner_ModifyVariable",
                                       "WorkflowDesigner_SetBaseInfo",
                                       "WorkflowDesigner_StartOptions",
                                       "WorkflowDesigner_AddVariable",
                                       "WorkflowDesigner_addActivitySuccessful",
                                       "WorkflowDesigner_alertField",
                                       "WorkflowDesigner_alertPublishNonValid",
                                       "WorkflowDesigner_renameActivity",
                                       "WorkflowDesigner_renameField",
                                       "WorkflowDesigner_recoverWorkflow",
                                       "WorkflowDesigner_tipAutomaticallySave",
                                       "WorkflowDesigner_saveWFField",
                                       "WorkflowDesigner_saveWFSuccess",
                                       "WorkflowDesigner_setBaseInfoSuccessful",
                                       "WorkflowDesigner_successDeleteWF",
                                       "WorkflowDesigner_tipStartOption",
                                       "WorkflowDesigner_WFNonExist",
                                       "WorkflowDesigner_ConfigureActivityLabel",
                                       "WorkflowDesigner_Tip_Publishing",
                                       "WorkflowDesigner_Delete",
                                       "WorkflowDesigner_Edit",
                                       "WorkflowDesigner_EditLabels"
                                   };
                foreach (var resourceKey in resourceKeys)
                {
                    resourceValues.Add(new KeyValueInstance<string, string>(resourceKey,
                                                                            ProjectGlobal.ResourceManager.Core.GetText(
                                                                                resourceKey)));
                }
                // If any lookup throws, the catch below replaces the outcome with an error, and
                // result keeps no partial list.
                returnValue.result = resourceValues;
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Removes a named variable from the Draft of a workflow and saves the Draft. The result
        /// stays true when no variable has that name, so callers cannot tell a removal from a no-op
        /// by result alone.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue DeleteVariable(string workflowID, string variableName)
        {
            var returnValue = new ReturnValue();
            returnValue.result = true;
            try
            {
                // The client sends the name URL-encoded, so it must be decoded before the exact,
                // case-sensitive comparison below. For example, "My%20Var" only matches a variable
                // called "My Var" after decoding.
                variableName = SPHttpUtility.UrlKeyValueDecode(variableName);
                var repository = new WorkflowRepository();
                var workflow = repository.GetWorkflow(workflowID, VersionType.Draft);
                // Find returns only the first match, so if two variables share the name, one call
                // removes one of them.
                var variable = workflow.Variables.Find(p => p.Name == variableName);
                if (variable != null)
                {
                    workflow.Variables.Remove(variable);
                    repository.SaveWorkflow(workflow);
                }
                else
                {
                    returnValue.message = "";
                }
            }
            catch (Exception ex)
            {
                // Failures set result to false and fill exception, but leave hasError unset.
                returnValue.result = false;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Stores when the workflow may start (manually, on item creation, on item change) and
        /// which task list it uses, all on the Draft version only. The other versions change when
        /// SaveWorkflow copies the Draft.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue SetStartOptions(string manual, string created, string modified, string taskListId, string workflowID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Draft);
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }
                // Boolean.Parse accepts "true" or "false" in any letter case. Any other text, or a
                // missing field (null), throws, so the method reports an error and the Draft is
                // not saved.
                workflow.StartManully = Boolean.Parse(manual);
                workflow.StartOnCreated = Boolean.Parse(created);
                workflow.StartOnModified = Boolean.Parse(modified);
                // Normalizes the task list GUID to the braced "B" form. For example,
                // "0f8fad5b-d9cb-469f-a165-70867728950e" becomes
                // "{0f8fad5b-d9cb-469f-a165-70867728950e}". A malformed value throws before the
                // save.
                workflow.TaskListID = new Guid(taskListId).ToString("B");
                workflowRepository.SaveWorkflow(workflow);
                returnValue.result = true;
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Repositions one or more dragged activities next to the activities in relativeIDs. The
        /// repository interprets the ID lists and the relation string and returns the value that
        /// becomes result.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue MoveActivity(string workflowID, string dragedActivityIds, string relativeIDs,
                                         string relation)
        {
            var returnValue = new ReturnValue();
            try
            {
                var workflowRepository = new WorkflowRepository();
                returnValue.result = workflowRepository.MoveActivity(workflowID, dragedActivityIds, relativeIDs,
                                                                     relation);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Reads an SPFile's whole binary content as text. StreamReader decodes it as UTF-8 unless
        /// a byte order mark names another encoding.
        /// </summary>
        public string convertToString(SPFile file)
        {
            var reader = new StreamReader(file.OpenBinaryStream());
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Publishes a workflow to SharePoint. It first turns the Draft into a Release or Modify
        /// copy, then serializes the chosen copy to XOML and writes it with its wfconfig file into
        /// the workflow folder. It then validates and associates the markup through the
        /// WebPartPages web service, and on success promotes the copy to Published.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue PublishWorkflow(string workflowID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = true;
            try
            {
                // Copies the current Draft to Release or Modify before loading. Its ReturnValue is
                // not checked: if no Draft exists it only reports an error internally, and
                // publishing goes on with whichever stored version is found below.
                SaveWorkflow(workflowID);
                // The search order is Modify, then Release, then Published. workflowType records
                // which one was found, so that after success only that source version is replaced
                // by a Published copy.
                var workflowType = VersionType.Modify;
                var repository = new WorkflowRepository();
                var workflow = repository.GetWorkflow(workflowID, VersionType.Modify);
                if (workflow == null)
                {
                    workflow = repository.GetWorkflow(workflowID, VersionType.Release);
                    workflowType = VersionType.Release;
                }
                if (workflow == null)
                {
                    workflow = repository.GetWorkflow(workflowID, VersionType.Published);
                    workflowType = VersionType.Published;
                }
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }

                var workflowBuilder = new WorkflowBuilder();
                object activity = null;
                // The model is turned into an activity tree, and then into XOML text, which is the
                // content written to the .xoml file and also sent for validation.
                activity = workflowBuilder.BuildWorkflow(workflow);
                string xomlContent = WorkflowBuilder.Serializer(activity);
                var workflowFolder = new WorkflowFolder(Web, true);
                SPFolder folder = workflowFolder.Folder;
                folder.ParentWeb.AllowUnsafeUpdates = true;
                // Builds the path <workflow folder>/ElriFenWorkflows/<list GUID in "N"
                // form>/<workflow name>. For example, a list ID "{0F8FAD5B-...}" yields a folder
                // named "0f8fad5b..." without braces or hyphens. RemoveSharePointWorkflow relies
                // on this same layout.
                SPFolder subfolder = folder.SubFolders.Add(ElriFenWorkflowFolderName);
                SPFolder taskListIdFolder = subfolder.SubFolders.Add(new Guid(workflow.ListId).ToString("N"));
                SPFolder xomlFolder = taskListIdFolder.SubFolders.Add(workflow.WorkflowName);
                // The final true overwrites an existing file, so republishing replaces the markup
                // and adds a new file version.
                xomlFolder.Files.Add(workflow.WorkflowName + ".xoml", ConvertStringToByteArray(xomlContent), true);
                var config = new WorkflowConfig();
                SPFile xomlFile = xomlFolder.Files[workflow.WorkflowName + ".xoml"];
                // The XOML version in the config is derived from the major version of the file
                // just written, so the config points at the exact markup version being published.
                config.Template.XomlVersion =
                    new WorkflowVersion(xomlFile.MajorVersion).ToString();
                config.Template.BaseID = workflow.WorkflowId;
                // DocLibID is the ID of the document library that holds the workflow folder, in
                // braced "B" form.
                config.Template.DocLibID = folder.ContainingDocumentLibrary.ToString("B");
                config.Template.XomlHref = string.Format("{0}/{1}.xoml", xomlFolder.Url, workflow.WorkflowName);
                config.Template.Name = workflow.WorkflowName;
                config.Template.Description = workflow.Description;
                // The association settings come from the model, so the start options stored by
                // SetStartOptions take effect only when the workflow is published.
                config.Association.ListID = workflow.ListId;
                config.Association.StartManually = workflow.StartManully;
                config.Association.StartOnChange = workflow.StartOnModified;
                config.Association.StartOnCreate = workflow.StartOnCreated;
                config.Association.TaskListID = workflow.TaskListID;
                config.Association.HistoryListID = new WorkflowHistory(Web).WorkflowHistoryListID;
                config.Initiation.URL = "_layouts/ElriFen.Workflow/WorkflowInitiation.aspx";
                config.Version = new Version(14, 0, 0, 5123).ToString();
                SPFile wfconfigfile = null;
                // The config file may not exist yet on a first publish. A failed lookup is ignored
                // and wfconfigfile stays null.
                try
                {
                    wfconfigfile = xomlFolder.Files[workflow.WorkflowName + ".xoml.wfconfig.xml"];
                }
                catch (Exception) { }
                // An existing config file that is checked out has its checkout undone first, so
                // the overwriting Add below acts on the checked-in file.
                if (wfconfigfile != null && wfconfigfile.Exists && wfconfigfile.CheckOutType != SPFile.SPCheckOutType.None)
                {
                    wfconfigfile.UndoCheckOut();
                }
                wfconfigfile = xomlFolder.Files.Add(workflow.WorkflowName + ".xoml.wfconfig.xml",
                                                         ConvertStringToByteArray(config.XmlString), true);

                // Sets the web property vti_defaultcharset to utf-8 only when it is absent,
                // matching the UTF-8 bytes that ConvertStringToByteArray writes.
                if (!Web.Properties.ContainsKey("vti_defaultcharset"))
                {
                    Web.AllowUnsafeUpdates = true;
                    Web.Properties.Add("vti_defaultcharset", "utf-8");
                    Web.Properties.Update();
                }

                // Updates the config file only when its major version is exactly two below the
                // number parsed from the XOML version. For example, an XOML version that parses to
                // 3 triggers Update when wfconfigfile.MajorVersion is 1.
                if (GetVersionNumber(config.Template.XomlVersion) - 2 == wfconfigfile.MajorVersion)
                {
                    wfconfigfile.Update();
                }

                xomlFolder.Update();
                folder.ParentWeb.AllowUnsafeUpdates = false;
                Web.AllowUnsafeUpdates = true;
                var ws = new Microsoft.SharePoint.SoapServer.WebPartPagesWebService(Web);
                // Asks SharePoint to validate the markup together with the config and to create
                // its support objects. The returned text is checked for a success marker below.
                string objectValidate = ws.ValidateWorkflowMarkupAndCreateSupportObjects(xomlContent, "", config.XmlString,
                                                                                         "2");
                var filepath = string.Format("{0}/{1}.xoml.wfconfig.xml", xomlFolder.Url, workflow.WorkflowName);
                // Associates the published markup, using the config file path and the XOML
                // version, with the list named in the config.
                string ret = ws.AssociateWorkflowMarkup(filepath, config.Template.XomlVersion);
                Web.AllowUnsafeUpdates = false;
                // Both web service replies must contain "<success>", compared without letter case.
                // Only then are the stored versions changed; otherwise the association reply is
                // returned as the error message.
                if (ret.ToLower().IndexOf("<success>") >= 0 && objectValidate.ToLower().IndexOf("<success>") >= 0)
                {

                    // A published Release or Modify copy is saved as Published and its source
                    // version is removed. When the source was already Published, the repository is
                    // left unchanged.
                    if (workflowType == VersionType.Release)
                    {
                        workflow.Version = VersionType.Published;
                        repository.SaveWorkflow(workflow);
                        repository.RemoveWorkflow(workflowID, VersionType.Release);
                    }
                    if (workflowType == VersionType.Modify)
                    {
                        workflow.Version = VersionType.Published;
                        repository.SaveWorkflow(workflow);
                        repository.RemoveWorkflow(workflowID, VersionType.Modify);
                    }
                    returnValue.result = true;
                }
                else
                {
                    returnValue.result = false;
                    returnValue.hasError = true;
                    returnValue.message = ret;
                    returnValue.exception = ret;
                }
            }
            catch (WorkflowNotExistException ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Removes every stored version of a workflow. For the Published and Modify versions, it
        /// first removes the matching SharePoint list associations, using each version's own
        /// WorkflowId and ListId.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue DeleteWorkflow(string workflowID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;

            try
            {
                var workflowRepository = new WorkflowRepository();
                // Draft and Release are removed without checks; they have no SharePoint
                // association to clean up.
                workflowRepository.RemoveWorkflow(workflowID, VersionType.Draft);
                workflowRepository.RemoveWorkflow(workflowID, VersionType.Release);
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Published);
                // Both versions are loaded before either is removed, since the association cleanup
                // needs their WorkflowId and ListId.
                var workflowModify = workflowRepository.GetWorkflow(workflowID, VersionType.Modify);
                if (workflow != null)
                {
                    removeAssociatedWorkflow(workflow.WorkflowId, workflow.ListId);
                    workflowRepository.RemoveWorkflow(workflowID, VersionType.Published);
                }
                if (workflowModify != null)
                {
                    removeAssociatedWorkflow(workflowModify.WorkflowId, workflowModify.ListId);
                    workflowRepository.RemoveWorkflow(workflowID, VersionType.Modify);
                }

                returnValue.result = true;
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Removes one version named by the version string, and also the Draft when one exists.
        /// List associations are removed only when the removed version is Published and a Draft was
        /// found to supply the list ID.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue DeleteWorkflowByVersion(string workflowID, string version)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;

            try
            {                
                // Converts the client's version text to a VersionType; how unknown text is handled
                // depends on ConvertToVersionType.
                var versionType = WorkflowRepository.ConvertToVersionType(version);
                var workflowRepository = new WorkflowRepository();
                workflowRepository.RemoveWorkflow(workflowID, versionType);
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Draft);
                if (workflow != null)
                {
                    // The list ID is read before the Draft is removed, because the association
                    // cleanup below needs it.
                    var listID = workflow.ListId;
                    workflowRepository.RemoveWorkflow(workflowID, VersionType.Draft);
                    if (versionType == VersionType.Published)
                    {
                        removeAssociatedWorkflow(workflowID, listID);
                    }
                }

                returnValue.result = true;

            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Overwrites the Draft with the Release copy by re-tagging the loaded Release as Draft and
        /// saving it. A missing Release is reported as WorkflowNotExistException.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue OverrideDraftByRelease(string workflowID)
        {
            var returnValue = new ReturnValue();
            try
            {

                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Release);
                if (workflow != null)
                {
                    workflow.Version = VersionType.Draft;
                    returnValue.result = workflowRepository.SaveWorkflow(workflow);
                }
                else
                {
                    throw new WorkflowNotExistException();
                }
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Like OverrideDraftByRelease, but starts from whichever non-Draft version
        /// GetNotDraftWorkflow returns, so the client need not know which version exists.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue OverrideDraft(string workflowID)
        {
            var returnValue = new ReturnValue();
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetNotDraftWorkflow(workflowID);
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }

                workflow.Version = VersionType.Draft;
                returnValue.result = workflowRepository.SaveWorkflow(workflow);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Overwrites the Draft with the Published copy. The Published version itself is not
        /// removed.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue OverrideDraftByPublished(string workflowID)
        {
            var returnValue = new ReturnValue();
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Published);
                if (workflow != null)
                {
                    workflow.Version = VersionType.Draft;
                    returnValue.result = workflowRepository.SaveWorkflow(workflow);
                }
                else
                {
                    throw new WorkflowNotExistException();
                }
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Changes the name and description on the Draft only. The published folder path and config
        /// still use the old name until the workflow is published again.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue ResetBasicInfo(string workflowID, string name, string description)
        {
            var returnValue = new ReturnValue();
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Draft);
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }
                workflow.WorkflowName = name;
                workflow.Description = description;
                returnValue.result = workflowRepository.SaveWorkflow(workflow);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Commits the Draft. The Draft is saved as is, then saved again with Version set to
        /// Release, or to Modify when a Published or Modify version already exists. result comes
        /// from that second save.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue SaveWorkflow(string workflowID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowID, VersionType.Draft);
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }
                var publishedWF = workflowRepository.GetWorkflow(workflowID, VersionType.Published);
                var modifyWF = workflowRepository.GetWorkflow(workflowID, VersionType.Modify);
                // Release is used only for a workflow that was never published and has no pending
                // Modify; once published, later saves always go to Modify.
                var type = VersionType.Release;
                if (publishedWF != null)
                {
                    type = VersionType.Modify;
                }
                else if (modifyWF != null)
                {
                    type = VersionType.Modify;
                }
                workflowRepository.SaveWorkflow(workflow);

                workflow.Version = type;
                returnValue.result = workflowRepository.SaveWorkflow(workflow);
                if (type == VersionType.Modify)
                {
                    // After a Modify copy is written, the Published version is removed from the
                    // repository, so Modify now stands for the live, changed workflow until
                    // PublishWorkflow promotes it back.
                    workflowRepository.RemoveWorkflow(workflowID, VersionType.Published);
                }
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Creates a new workflow, stored both as Draft and as Release, with all three start
        /// options on and the first task list of the web. It then deletes any published folder of
        /// the same name on that list, so an old published definition does not linger under the
        /// reused name.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue AddWorkflow(string workflowName, string workflowDescription, string workflowID, string listID)
        {
            var returnValue = new ReturnValue();
            try
            {
                // The workflow ID is normalized to the lowercase braced "B" form.
                // removeAssociatedWorkflow later compares association base IDs in this same form.
                // A malformed workflowID throws here.
                var workflow = new global::ElriFen.Workflow.Model.Workflow
                                   {
                                       WorkflowName = workflowName,
                                       WorkflowId = new Guid(workflowID).ToString("B"),
                                       Version = VersionType.Draft,
                                       ListId = listID,
                                       Description = workflowDescription,
                                       WebID = SPContext.Current.Web.ID.ToString("B").ToUpper(),
                                       TaskListID = WorkflowTaskList.GetAllTaskLists(Web)[0].ID.ToString("B").ToUpper(),
                                       StartManully = true,
                                       StartOnCreated = true,
                                       StartOnModified = true,
                                   };
                var workflowRepository = new WorkflowRepository();
                // Clears any stored workflow keyed by this name and list before adding, so that a
                // reused name starts fresh.
                workflowRepository.RemoveWorkflow(workflowName, listID);
                returnValue.result = workflowRepository.AddWorkflow(workflow);
                workflow.Version = VersionType.Release;
                // result is true only if both the Draft add and the Release save succeed. The &&
                // skips the save when the add failed.
                returnValue.result = (bool) returnValue.result && workflowRepository.SaveWorkflow(workflow);
                // The list ID is passed in "N" form because that is how PublishWorkflow named the
                // list folder.
                RemoveSharePointWorkflow(workflowName, new Guid(listID).ToString("N"));
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Searches the direct subfolders of folder for an exact, case-sensitive name match. It
        /// returns the first match, or null when folder is null or nothing matches.
        /// </summary>
        private SPFolder GetSubFolder(SPFolder folder, string subFolderName)
        {
            SPFolder subFolder = null;
            if (folder != null)
            {
                int count = folder.SubFolders.Count;
                for (int i = 0; i < count; i++)
                {
                    if (folder.SubFolders[i].Name == subFolderName)
                    {
                        subFolder = folder.SubFolders[i];
                        break;
                    }
                }
            }
            return subFolder;
        }

        /// <summary>
        /// Deletes the published folder of a workflow, found by name under &lt;workflow
        /// folder&gt;/ElriFenWorkflows/&lt;listID&gt;. listID must already be in the "N" form used
        /// by PublishWorkflow. Only the first folder with that name is deleted, and the method then
        /// returns at once. The method has no ReturnTypeAttribute, so excuteMethod never runs it
        /// from a request.
        /// </summary>
        public void RemoveSharePointWorkflow(string workflowName, string listID)
        {
            var workflowFolder = new WorkflowFolder(Web, true);
            SPFolder folder = workflowFolder.Folder;
            folder.ParentWeb.AllowUnsafeUpdates = true;
            // SubFolders.Add is used to reach the same folder path that PublishWorkflow creates.
            SPFolder SPBoostFolder = folder.SubFolders.Add(ElriFenWorkflowFolderName);
            SPFolder taskListFolder = SPBoostFolder.SubFolders.Add(listID);
            for (int i = 0; i < taskListFolder.SubFolders.Count; i++)
            {
                if (taskListFolder.SubFolders[i].Name == workflowName)
                {
                    taskListFolder.SubFolders[i].Delete();
                    return;
                }
            }
            folder.ParentWeb.AllowUnsafeUpdates = false;
        }

        /// <summary>
        /// Tells the client whether a workflow with this name already exists on the list, so a
        /// duplicate name can be caught before AddWorkflow clears the old one.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue IsWorkflowExist(string workflowName, string listID)
        {
            var returnValue = new ReturnValue();

            try
            {
                var workflowRepository = new WorkflowRepository();
                returnValue.result = workflowRepository.IsWorkflowExist(workflowName, listID);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Asks the repository whether the activity exists in the workflow; result starts false so
        /// that an exception leaves a false answer alongside the error.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue IsActivityExist(string workflowID, string sequenceActivityID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;
            try
            {
                var workflowRepository = new WorkflowRepository();
                returnValue.result = workflowRepository.IsActivityExsit(workflowID, sequenceActivityID);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes an activity from the workflow through the repository. A missing workflow is
        /// reported through the same error fields as any other failure.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue DeleteActivity(string workflowID, string sequenceActivityID)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;
            try
            {
                var workflowRepository = new WorkflowRepository();
                returnValue.result = workflowRepository.DeleteActivity(workflowID, sequenceActivityID);
            }
            catch (WorkflowNotExistException notExistException)
            {
                returnValue.hasError = true;
                returnValue.message = notExistException.Message;
                returnValue.exception = notExistException.ToString();
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Saves the four edge labels of an activity, given as plain strings, through the
        /// repository.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue RenameActivityLabel(string workflowID, string sequenceActivityID, string top, string left,
                                                string right, string bottom)
        {
            var returnValue = new ReturnValue();
            returnValue.result = false;
            try
            {
                var workflowRepository = new WorkflowRepository();
                returnValue.result = workflowRepository.RenameActivityLabel(workflowID, sequenceActivityID, top, left,
                                                                            right, bottom);
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a new activity of type typeId to the workflow, placed relative to the activities in
        /// relativeIDs. The activity's designer creates its defaults, and its UI markup and script
        /// files are returned so the client can render it without reloading.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue AddActivity(string relativeIDs, string typeId, string relation, string workflowID,
                                        string activityID)
        {
            var returnValue = new ReturnValue();
            try
            {
                // The adapter chosen by type ID provides both the designer and the entity type
                // that stores the activity's parameters.
                var adapter = AdapterSelecter.GetAdapter(typeId);
                ActivityDesignerBase designer = adapter.ActivityDesigner;
                designer.ActivityName = Configuration.ActivityDefinitions.Find(
                    activity => activity.typeId == typeId).name;
                // A caller-supplied activityID is kept, so the client can know the ID beforehand;
                // an empty one is replaced by a new GUID.
                designer.ActivityID = string.IsNullOrEmpty(activityID) ? Guid.NewGuid().ToString() : activityID;
                designer.Title = defaultTitle(typeId);
                var workflowRepository = new WorkflowRepository();
                // Default settings come from the designer first; when it gives none, a blank
                // instance of the adapter's entity type is used instead. With neither, the node
                // stores an empty parameter string.
                object activityObject = designer.CreateDefaultSetting();
                if (activityObject == null && adapter.ActivityEntityType != null)
                {
                    activityObject = Activator.CreateInstance(adapter.ActivityEntityType);
                }
                workflowRepository.AddActivity(
                    workflowID,
                    new ActivityNode
                    {
                        ActivityID = designer.ActivityID,
                        ActivityTypeID = typeId,
                        ActivityParameterEntity = activityObject == null ? string.Empty : SerializeUtil.Seralize(activityObject),
                        Title = designer.Title,
                        LeftLabel = designer.LeftLabel,
                        Rightlabel = designer.RightLabel,
                        BottomLabel = designer.BottomLabel
                    }, relativeIDs, WorkflowRepository.ConvertToRelation(relation));

                // An anonymous object is serialized to JSON with the fields activityui and
                // scriptfiles.
                returnValue.result = new
                                        {
                                            activityui = designer.GetActivityUI(),
                                            scriptfiles = designer.ScriptFiles
                                        };
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the activity catalogue from Configuration.ClassfiedActivities, for the
        /// designer's toolbox.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue GetActivities()
        {
            var returnValue = new ReturnValue();
            try
            {
                returnValue.result = Configuration.ClassfiedActivities;
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Renders one stored activity. A designer is created from the saved node, and the result
        /// carries its UI markup and whether its settings are valid.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue GetActivityHtml(string workflowID, string sequenceActivityID)
        {
            var returnValue = new ReturnValue();
            try
            {
                var workflowRepository = new WorkflowRepository();
                var node = workflowRepository.GetActivityNode(workflowID, sequenceActivityID);
                ActivityDesignerBase partDesigner = ActivityDesignerHelper.CreateActivityDesigner(node);
                returnValue.result = new
                                        {
                                            activityui = partDesigner.GetActivityUI(),
                                            isValid = partDesigner.IsValid
                                        };
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Validates every activity in the Draft and returns the IDs of those whose stored
        /// parameters fail Validate. Activities whose adapter is missing or has no entity type are
        /// skipped.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue CheckAllActivities(string workflowId)
        {
            var returnValue = new ReturnValue();
            var ids = new List<string>();
            try
            {
                var workflowRepository = new WorkflowRepository();
                var workflow = workflowRepository.GetWorkflow(workflowId, VersionType.Draft);
                if (workflow == null)
                {
                    throw new WorkflowNotExistException();
                }
                var nodes = workflow.GetAllChildNodes();
                foreach (var node in nodes)
                {
                    var adapter = AdapterSelecter.GetAdapter(node.ActivityTypeID);
                    if (adapter != null && adapter.ActivityEntityType != null)
                    {
                        // Each node's serialized parameters are deserialized into the adapter's
                        // entity type and used through IValidatable.
                        var entity =
                            SerializeUtil.Deserialize(adapter.ActivityEntityType, node.ActivityParameterEntity)
                            as IValidatable;
                        if (!entity.Validate())
                        {
                            ids.Add(node.ActivityID);
                        }
                    }
                }
            }
            catch (WorkflowNotExistException notExisExpt)
            {
                returnValue.hasError = true;
                returnValue.message = notExisExpt.Message;
                returnValue.exception = notExisExpt.ToString();
            }
            catch (ListNotExistException listNotExistException)
            {
                returnValue.hasError = true;
                returnValue.message = listNotExistException.Message;
                returnValue.exception = listNotExistException.ToString();
            }
            catch (Exception ex)
            {
                returnValue.hasError = true;
                returnValue.message = ex.Message;
                returnValue.exception = ex.ToString();
            }
            // result is set after the try, so even after an error the client gets a list: the IDs
            // collected before the failure, or an empty list.
            returnValue.result = ids;
            return returnValue;
        }

        #endregion Ajax Method

        /// <summary>
        /// Reads the integer after the first character and before the first dot. For example,
        /// "V3.0" becomes "3.0", then "3", then 3. Text without a number in that place makes
        /// int.Parse throw.
        /// </summary>
        private int GetVersionNumber(string xomlVersion)
        {
            string substr = xomlVersion.Substring(1).Split('.')[0];
            return int.Parse(substr);
        }

        /// <summary>
        /// Removes from the list every workflow association whose base ID, in braced "B" form,
        /// equals workflowID as a string. Any exception while finding the list or removing
        /// associations is caught inside, so callers go on to remove their repository versions
        /// either way.
        /// </summary>
        public void removeAssociatedWorkflow(string workflowID, string listID)
        {
            SPList list = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
                                                     {
                                                         // A new site and web are opened inside the elevated
                                                         // delegate, so that changes made through them run
                                                         // with elevated rights; the using blocks dispose
                                                         // them.
                                                         using (SPSite site = new SPSite(SPContext.Current.Site.ID))
                                                         {
                                                             using (SPWeb web = site.OpenWeb(SPContext.Current.Web.ID))
                                                             {
                                                                 try
                                                                 {
                                                                     list = web.Lists[new Guid(listID)];
                                                                     if (list != null)
                                                                     {
                                                                         web.AllowUnsafeUpdates = true;
                                                                         // The loop runs from the last index down, so
                                                                         // removing an association does not shift the
                                                                         // positions still to be visited.
                                                                         for (int i = list.WorkflowAssociations.Count - 1; i >= 0; i--)
                                                                         {
                                                                             if (list.WorkflowAssociations[i].BaseId.ToString("B") == workflowID)
                                                                             {
                                                                                 list.WorkflowAssociations.Remove(
                                                                                     list.WorkflowAssociations[i]);
                                                                             }
                                                                         }
                                                                         web.AllowUnsafeUpdates = false;
                                                                     }
                                                                 }
                                                                 catch (Exception)
                                                                 {
                                                                     list = null;
                                                                 }
                                                             }
                                                         }
                                                     });
        }

        /// <summary>
        /// Invokes the requested handler by reflection, using only public methods that carry
        /// ReturnTypeAttribute, so public helpers without the attribute cannot be called from a
        /// request. Every parameter is filled with the form value of the same name as a string, and
        /// a missing field becomes null. The attribute then decides whether the result is written
        /// as JSON or as plain text.
        /// </summary>
        private void excuteMethod(string method)
        {
            // GetMethod matches the exact, case-sensitive public method name. An unknown name
            // writes nothing, and the client receives an empty response.
            MethodInfo info = GetType().GetMethod(method);
            if (info == null)
            {
                return;
            }
            object[] returnTypeAttributes = info.GetCustomAttributes(typeof (ReturnTypeAttribute), true);
            if (returnTypeAttributes == null || returnTypeAttributes.Length == 0)
            {
                return;
            }
            ParameterInfo[] paraInfos = info.GetParameters();
            var parameters = new object[paraInfos.Length];
            for (int i = 0; i < paraInfos.Length; i++)
            {
                ParameterInfo paraInfo = paraInfos[i];
                string paraValue = Request.Form[paraInfo.Name];
                // Values are passed as strings, so handlers callable this way must declare only
                // string parameters, or Invoke fails.
                parameters[i] = paraValue;
            }
            object result = info.Invoke(this, parameters);
            var returnTypeAttribute = returnTypeAttributes[0] as ReturnTypeAttribute;
            switch (returnTypeAttribute.ReturnType)
            {
                case ReturnType.Json:
                    WriteJson(result);
                    break;
                // A String-typed result is written with ToString, and a null result writes
                // nothing.
                case ReturnType.String:
                    if (result != null)
                    {
                        Write(result.ToString());
                    }
                    break;
            }
        }

        private void Write(string value)
        {
            Response.Write(value);
        }

        private void WriteJson(object obj)
        {
            string value = SerializeUtil.SeralizeToJson(obj);
            Response.Write(value);
        }

        /// <summary>
        /// Returns the name of the activity definition with this type ID. AddActivity uses it as
        /// the new activity's default title, which is the same text as its ActivityName.
        /// </summary>
        private string defaultTitle(string typeID)
        {
            var activity = Configuration.ActivityDefinitions.Find(delegate(Activity act) { return act.typeId == typeID; });
            return activity.name;
        }

        /// <summary>
        /// Encodes the text as UTF-8 without a byte order mark. PublishWorkflow uses it for both
        /// the XOML and the config file contents.
        /// </summary>
        private static byte[] ConvertStringToByteArray(string s)
        {
            var encoding = new UTF8Encoding();
            return encoding.GetBytes(s);
        }

        /// <summary>
        /// Tells the client whether text parses as a 32-bit integer, and is exempt from the
        /// permission check. For example, "42" gives true, while "4.2", "3000000000" (too large)
        /// and a missing field all throw inside int.Parse and give false.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public bool Check_Int32(string text)
        {
            try
            {
                int.Parse(text);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether the caller may use the designer, from the listID and workflowID form
        /// fields. The user needs the right on the posted list, and also on the workflow's own list
        /// when that differs. Without listID, only the workflow's list is checked. Errors are
        /// returned in the ReturnValue rather than thrown.
        /// </summary>
        private ReturnValue ValidatePermission(string listId)
        {
            var info = new ReturnValue();
            info.result = false;
            try
            {
                string workflowID = Request.Form["workflowID"];
                string workflowListId = null;
                // The workflow's list is taken from its Draft, or from any other stored version,
                // so the check still works after the Draft has been removed.
                if (!string.IsNullOrEmpty(workflowID))
                {
                    var repository = new WorkflowRepository();
                    var workflow = repository.GetWorkflow(workflowID, VersionType.Draft);
                    if (workflow == null)
                    {
                        workflow = repository.GetNotDraftWorkflow(workflowID);
                    }
                    if (workflow != null)
                    {
                        workflowListId = workflow.ListId;
                    }
                }

                if (!string.IsNullOrEmpty(listId))
                {
                    listId = Request.Form["listID"];
                    if (string.IsNullOrEmpty(listId))
                    {
                        throw new Exception(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.AccessDenid));
                    }
                    Guid listGuid = new Guid(listId);
                    info = checkPermission(listGuid);
                    // The second check runs only if the first one passed. Its outcome then
                    // replaces the first, so both lists must grant the right.
                    if (info.result is bool && (bool) info.result && !string.IsNullOrEmpty(workflowListId))
                    {
                        Guid workflowListGuid = new Guid(workflowListId);
                        if (workflowListGuid != listGuid)
                        {
                            info = checkPermission(workflowListGuid);
                        }
                    }
                }
                else
                {
                    // With no list ID posted, a workflow ID that resolves to a stored workflow is
                    // required. Otherwise WorkflowNotExistException marks the request as an error,
                    // and no handler except the three exempt ones runs.
                    if (!string.IsNullOrEmpty(workflowListId))
                    {
                        Guid listGuid = new Guid(workflowListId);
                        info = checkPermission(listGuid);
                    }
                    else
                    {
                        throw new WorkflowNotExistException();
                    }
                }
            }
            catch (Exception ex)
            {
                info.hasError = true;
                info.message = ex.Message;
                info.exception = ex.ToString();
            }
            return info;
        }

        /// <summary>
        /// Checks, with elevated access to the list, whether the current user has the
        /// AddAndCustomizePages right on it. A missing list raises ListNotExistException out of the
        /// elevated call.
        /// </summary>
        private ReturnValue checkPermission(Guid listGuid)
        {
            ReturnValue returnValue = new ReturnValue();
            global::ElriFen.SharePoint.Security.SecurityUtility.CodeToRunElevatedWithWeb elevatedWithWeb = delegate(SPWeb elevatedWeb)
                                                           {
                                                               SPList list = elevatedWeb.Lists[listGuid];
                                                               if (list != null)
                                                               {
                                                                   // The permissions are looked up for the requesting
                                                                   // user's login name from SPContext, not for the
                                                                   // elevated account, so the check reflects the real
                                                                   // caller.
                                                                   SPBasePermissions permissions = list.GetUserEffectivePermissions(SPContext.Current.Web.CurrentUser.LoginName);
                                                                   // Masks the effective permissions with
                                                                   // AddAndCustomizePages. A user whose mask includes
                                                                   // that bit gets a non-zero result and passes; any
                                                                   // other mask ANDs to EmptyMask and is denied.
                                                                   bool validatePermission = (permissions &
                                                                                               SPBasePermissions.AddAndCustomizePages) !=
                                                                                             SPBasePermissions.
                                                                                                 EmptyMask;
                                                                   returnValue.result = validatePermission;
                                                                   if (!validatePermission)
                                                                   {
                                                                       // A denial also sets hasError and the localized
                                                                       // access-denied message, so Page_Load returns that
                                                                       // message to the client.
                                                                       returnValue.hasError = true;
                                                                       returnValue.message = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.AccessDenid);
                                                                   }
                                                               }
                                                               else
                                                               {
                                                                   throw new ListNotExistException();
                                                               }
                                                           };

            global::ElriFen.SharePoint.Security.SecurityUtility.RunWithElevatedPrivileges(SPContext.Current.Site.ID, SPContext.Current.Web.ID, elevatedWithWeb);
            return returnValue;
        }
    }
}
