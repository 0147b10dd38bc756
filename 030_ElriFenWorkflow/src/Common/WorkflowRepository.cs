/*
 * Stores workflow definitions in a hidden SharePoint list and edits them there, with one item per
 * workflow ID and version whose Configuration column holds the serialized Model.Workflow. Every
 * read first goes through EnsureList, which finds or creates the list. It then calls GetItems,
 * which turns a Hashtable of field name to value into a CAML query that ANDs equality tests
 * together. The matching items are either deserialized back into Model.Workflow objects or
 * flattened into DataTables and WorkflowConfigItem lists. The activity editors load the Draft
 * version and walk its tree along a comma-separated path of activity IDs, change a node, and write
 * the whole workflow back through SaveWorkflow, which runs with elevated privileges and adds or
 * updates the item.
 */
using ElriFen.SharePoint.Security;
using ElriFen.SharePoint;
using ElriFen.Workflow.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security;
using Microsoft.SharePoint;
using ElriFen.Workflow;


namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// Holds no instance state: every call re-resolves the repository list from the current
    /// SPContext, so an instance can be created per request.
    /// </summary>
    public class WorkflowRepository
    {
        #region Feild Name
        /// <summary>
        /// These names serve three purposes: they name the columns made in CreateRepositoryList,
        /// they are the keys of query conditions, and they index list items. GetItems maps each one
        /// through list.Fields to the internal name that CAML needs.
        /// </summary>
        public static readonly string FieldWorkflowName = "_WorkflowName";
        public static readonly string FieldAssociatedListID = "_AssociatedListID";
        public static readonly string FieldWebID = "_WebID";
        public static readonly string FieldWorkflowID = "_WorkflowID";
        public static readonly string FieldDescription = "_Description";
        public static readonly string FieldVersion = "_Version";
        public static readonly string FieldConfiguration = "_Configuration";
        public static readonly string FieldModifiedBy = "_ModifiedBy";
        /// <summary>
        /// Title of the hidden list that EnsureList looks up in the current web, and that
        /// CreateRepositoryList adds when the lookup fails.
        /// </summary>
        public static readonly string RepositoryListName = "ElriFenWorkflowRepository1";
        #endregion

        /// <summary>
        /// Returns false only when no Draft exists; otherwise it walks the ID path, copies the
        /// given node's properties onto the node it finds, and saves the whole workflow.
        /// </summary>
        public bool UpdateActivity(string workflowID, string sequenceActivityID, ActivityNode activity)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                return false;
            }
            // The path lists IDs from the root down: "A,B,C" finds A among the top-level
            // activities, then B among A's children, then C among B's children.
            string[] activityIDArray = sequenceActivityID.Split(",".ToCharArray());
            ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == activityIDArray[0]);
            for (int index = 1; index < activityIDArray.Length; index++)
            {
                currentActivity = currentActivity.Children.Find(p => p.ActivityID == activityIDArray[index]);
            }
            // The copy is made onto the node that lives inside the loaded tree, so the change
            // reaches SaveWorkflow; assigning the parameter to the local variable would leave the
            // tree untouched.
            CopyActivityNode(activity, currentActivity);
            SaveWorkflow(workflow);
            return true;
        }

        /// <summary>
        /// Overwrites the target's properties one by one, ActivityID included, so after the copy
        /// the target answers to the source's ID in any later path.
        /// </summary>
        public static void CopyActivityNode(ActivityNode source, ActivityNode target)
        {
            target.ActivityID = source.ActivityID;
            target.ActivityTypeID = source.ActivityTypeID;
            target.BottomLabel = source.BottomLabel;
            target.Children = source.Children;
            target.ActivityParameterEntity = source.ActivityParameterEntity;
            target.LeftLabel = source.LeftLabel;
            target.Rightlabel = source.Rightlabel;
            target.Title = source.Title;
        }

        /// <summary>
        /// Throws WorkflowNotExistException when the workflow has no Draft, rather than returning a
        /// value as UpdateActivity does; the caller gets the node from the tree at the end of the
        /// path.
        /// </summary>
        public ActivityNode GetActivityNode(string workflowID, string sequenceActivityID)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                throw new WorkflowNotExistException();
            }

            string[] activityIDArray = sequenceActivityID.Split(",".ToCharArray());
            ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == activityIDArray[0]);
            for (int index = 1; index < activityIDArray.Length; index++)
            {
                currentActivity = currentActivity.Children.Find(p => p.ActivityID == activityIDArray[index]);
            }
            return currentActivity;
        }

        /// <summary>
        /// Matches case-insensitively through ToLower, so "Draft", "DRAFT" and "draft" all give
        /// VersionType.Draft; null or empty input throws ArgumentNullException, and any other text
        /// throws ArgumentException.
        /// </summary>
        public static VersionType ConvertToVersionType(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentNullException();
            }

            switch (version.ToLower())
            {
                case "draft":

                    return VersionType.Draft;
                case "release":
                    return VersionType.Release;
                case "modify":
                    return VersionType.Modify;
                case "published":
                    return VersionType.Published;
                default:
                    throw new ArgumentException("parameter version is incorrect");
            }

        }

        /// <summary>
        /// Queries by ID and version together and deserializes the first matching item's
        /// Configuration; null means no item holds that pair.
        /// </summary>
        public Model.Workflow GetWorkflow(string workflowId, VersionType version)
        {
            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldWorkflowID] = workflowId;
            // The enum name, such as "Draft", is compared as text, which matches the way
            // SaveWorkflow and AddWorkflow write the Version column.
            condition[FieldVersion] = version.ToString();
            SPListItemCollection spItems = GetItems(list, condition);
            if (spItems.Count > 0)
            {
                return SerializeUtil.Deserialize(typeof(Model.Workflow), spItems[0][FieldConfiguration].ToString())
                    as Model.Workflow;
            }

            return null;
        }

        /// <summary>
        /// Queries by ID alone and returns the first deserialized workflow whose own Version is not
        /// Draft. The query has no ordering, so when Release, Modify and Published items all exist,
        /// the query's item order decides which one is returned.
        /// </summary>
        public Model.Workflow GetNotDraftWorkflow(string workflowId)
        {
            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldWorkflowID] = workflowId;
            SPListItemCollection spItems = GetItems(list, condition);
            Model.Workflow workflow = null;
            foreach (SPListItem item in spItems)
            {
                workflow = SerializeUtil.Deserialize(typeof(Model.Workflow), item[FieldConfiguration].ToString())
                   as Model.Workflow;
                // The test reads Version from the deserialized object, not from the Version column
                // of the item.
                if (workflow.Version != VersionType.Draft)
                {
                    return workflow;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns every workflow of one associated list in one version, deserialized; the list is
        /// empty when nothing matches.
        /// </summary>
        public List<Model.Workflow> GetWorkflows(string associatedListID, VersionType version)
        {
            List<Model.Workflow> workflows = new List<Model.Workflow>();

            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldAssociatedListID] = associatedListID;
            condition[FieldVersion] = version.ToString();
            SPListItemCollection spItems = GetItems(list, condition);
            foreach (SPListItem item in spItems)
            {
                Model.Workflow workflow = SerializeUtil.Deserialize(typeof(Model.Workflow), item[FieldConfiguration].ToString())
                    as Model.Workflow;
                workflows.Add(workflow);
            }

            return workflows;
        }

        /// <summary>
        /// Filters on list and workflow ID only, so each stored version of that workflow becomes
        /// one row.
        /// </summary>
        public DataTable SearchWorkflowListItem(string associatedListID, string workflowID)
        {
            DataTable dt = GetEmptyWorkflowConfigureTable();

            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldAssociatedListID] = associatedListID;
            condition[FieldWorkflowID] = workflowID.ToString();
            SPListItemCollection spItems = GetItems(list, condition);


            foreach (SPListItem item in spItems)
            {
                // Values are added by position and must follow the column order from
                // GetEmptyWorkflowConfigureTable. A user field value reads as "ID;#name", so
                // Split('#')[1] keeps the name part: "7;#Some User" gives "Some User".
                dt.Rows.Add(
                    item[FieldWorkflowName],
                    item[FieldVersion],
                    item["Modified"].ToString(),
                    item[FieldModifiedBy].ToString().Split('#')[1],
                    associatedListID,
                    item[FieldWorkflowID],
                    item[FieldConfiguration]);

            }

            return dt;
        }

        /// <summary>
        /// Same filter as the overload above plus the version, so each row is one item matching
        /// list, ID and version.
        /// </summary>
        public DataTable SearchWorkflowListItem(string associatedListID, string workflowID, VersionType versionType)
        {
            DataTable dt = GetEmptyWorkflowConfigureTable();

            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldAssociatedListID] = associatedListID;
            condition[FieldWorkflowID] = workflowID.ToString();
            condition[FieldVersion] = versionType.ToString();
            SPListItemCollection spItems = GetItems(list, condition);

            foreach (SPListItem item in spItems)
            {
                dt.Rows.Add(
                    item[FieldWorkflowName],
                    item[FieldVersion],
                    item["Modified"].ToString(),
                    item[FieldModifiedBy].ToString().Split('#')[1],
                    associatedListID,
                    item[FieldWorkflowID],
                    item[FieldConfiguration]);
            }

            return dt;
        }

        /// <summary>
        /// Lists every workflow of one associated list that is stored in the given version.
        /// </summary>
        public DataTable SearchWorkflowListItem(string associatedListID, VersionType versionType)
        {
            DataTable dt = GetEmptyWorkflowConfigureTable();

            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldAssociatedListID] = associatedListID;
            condition[FieldVersion] = versionType.ToString();
            SPListItemCollection spItems = GetItems(list, condition);

            foreach (SPListItem item in spItems)
            {
                dt.Rows.Add(
                    item[FieldWorkflowName],
                    item[FieldVersion],
                    item["Modified"].ToString(),
                    item[FieldModifiedBy].ToString().Split('#')[1],
                    associatedListID,
                    item[FieldWorkflowID],
                    item[FieldConfiguration]);

            }
            return dt;
        }

        /// <summary>
        /// The seven text columns here define the positional order that the three
        /// SearchWorkflowListItem overloads fill.
        /// </summary>
        private DataTable GetEmptyWorkflowConfigureTable()
        {
            DataTable dt = new DataTable()
            {
                Columns = {
                new DataColumn("Name"),
                new DataColumn("Version"),
                new DataColumn("Modified"),
                new DataColumn("ModifiedBy"),
                new DataColumn("ListID"),
                new DataColumn("WorkflowID"),
                new DataColumn("Configuration")
            }
            };

            return dt;
        }

        /// <summary>
        /// Rows are sorted by stored version: Release into unpublishedDT, Published into publishedDT,
        /// Modify into modifyDT. Draft items land in none of them.
        /// </summary>
        public void GetWorkflowDataTables(string associatedListID, out DataTable unpublishedDT, out DataTable publishedDT, out DataTable modifyDT)
        {
            // Each out table is built separately, because a set of DataColumns can belong to only
            // one DataTable.
            unpublishedDT = BuildworkFlowTable();
            publishedDT = BuildworkFlowTable();
            modifyDT = BuildworkFlowTable();

            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldAssociatedListID] = associatedListID;
            // The query filters on the list alone; the version sorting happens item by item below.
            SPListItemCollection spItems = GetItems(list, condition);


            foreach (SPListItem item in spItems)
            {
                // The enum name is compared with the stored column value through
                // string.Equals(object), which is true only for a string with the same text.
                if (VersionType.Release.ToString().Equals(item[FieldVersion]))
                {
                    unpublishedDT.Rows.Add(
                   item[FieldWorkflowName],
                   item[FieldVersion],
                   item["Modified"].ToString(),
                   item[FieldModifiedBy].ToString().Split('#')[1],
                   associatedListID,
                   item[FieldWorkflowID]);

                }
                if (VersionType.Published.ToString().Equals(item[FieldVersion]))
                {
                    publishedDT.Rows.Add(
                                     item[FieldWorkflowName],
                                     item[FieldVersion],
                                     item["Modified"].ToString(),
                                     item[FieldModifiedBy].ToString().Split('#')[1],
                                     associatedListID,
                                     item[FieldWorkflowID]);
                }
                if (VersionType.Modify.ToString().Equals(item[FieldVersion]))
                {
                    modifyDT.Rows.Add(
                           item[FieldWorkflowName],
                           item[FieldVersion],
                           item["Modified"].ToString(),
                           item[FieldModifiedBy].ToString().Split('#')[1],
                           associatedListID,
                           item[FieldWorkflowID]);
                }

            }
        }

        /// <summary>
        /// Same layout as GetEmptyWorkflowConfigureTable without Configuration, so each row of
        /// GetWorkflowDataTables supplies six values.
        /// </summary>
        public DataTable BuildworkFlowTable()
        {
            DataTable dt = new DataTable()
            {
                Columns = {
                new DataColumn("Name"),
                new DataColumn("Version"),
                new DataColumn("Modified"),
                new DataColumn("ModifiedBy"),
                new DataColumn("ListID"),
                new DataColumn("WorkflowID")
            }
            };

            return dt;
        }

        /// <summary>
        /// Works in two phases under elevated privileges. First, items in the same list with the
        /// same name and version but another workflow ID are deleted, so a name and version pair is
        /// held only by this workflow. Second, the item for this ID and version is updated, or
        /// added when there is none.
        /// </summary>
        public bool SaveWorkflow(Model.Workflow workflow)
        {
            SPList list = EnsureList();
            SecurityUtility.RunWithElevatedPrivileges(list, delegate (SPList elevatedList)
            {
                elevatedList.ParentWeb.AllowUnsafeUpdates = true;
                Hashtable condition = new Hashtable();
                condition[FieldVersion] = workflow.Version.ToString();
                condition[FieldWorkflowName] = workflow.WorkflowName;
                condition[FieldAssociatedListID] = workflow.ListId;
                //why clear the previous version because if user change name this old workflow will not be cleared.
                SPListItemCollection sameVersionItems = GetItems(elevatedList, condition);
                //remained workflow count will be with the same workflow name.
                for (int index = sameVersionItems.Count - 1; index >= 0; index--)
                {
                    if (sameVersionItems[index][FieldWorkflowID].ToString() != workflow.WorkflowId)
                    {
                        sameVersionItems[index].Delete();
                    }
                }

                // The same Hashtable is reused, so it is cleared to keep the name and list filters
                // out of the second query. The second lookup goes by ID, so a renamed workflow
                // still finds its own item.
                condition.Clear();
                condition[FieldWorkflowID] = workflow.WorkflowId;
                condition[FieldVersion] = workflow.Version.ToString();
                sameVersionItems = GetItems(elevatedList, condition);
                SPListItem item;
                // With no match a new item is added; otherwise the first match is overwritten, and
                // any further matches are left as they are.
                if (sameVersionItems.Count == 0)
                {
                    item = elevatedList.AddItem();
                }
                else
                {
                    item = sameVersionItems[0];
                }

                // Every column is rewritten, and Configuration receives the full serialized
                // workflow, which the readers deserialize.
                item[FieldAssociatedListID] = workflow.ListId;
                item[FieldConfiguration] = SerializeUtil.Seralize(workflow);
                item[FieldDescription] = workflow.Description;
                item[FieldVersion] = (workflow.Version).ToString();
                item[FieldWebID] = workflow.WebID;
                item[FieldWorkflowID] = workflow.WorkflowId;
                item[FieldWorkflowName] = workflow.WorkflowName;
                // The value comes from SPContext.Current.Web, the web opened for the request's
                // user, so the editor recorded is the caller and not the elevated account.
                item[FieldModifiedBy] = SPContext.Current.Web.CurrentUser;
                elevatedList.ParentWeb.AllowUnsafeUpdates = true;
                // Unsafe updates stay allowed over both the deletes and this Update, and are
                // switched off only once the write is done.
                item.Update();
                elevatedList.ParentWeb.AllowUnsafeUpdates = false;
            });
            return true;
        }

        /// <summary>
        /// Deletes every item matching the ID and version pair; the result is true whether or not
        /// anything was deleted.
        /// </summary>
        public bool RemoveWorkflow(string workflowID, VersionType version)
        {
            SPList list = EnsureList();
            SecurityUtility.RunWithElevatedPrivileges(list, delegate (SPList elevatedList)
            {
                elevatedList.ParentWeb.AllowUnsafeUpdates = true;
                Hashtable condition = new Hashtable();
                condition[FieldWorkflowID] = workflowID;
                condition[FieldVersion] = version.ToString();
                SPListItemCollection items = GetItems(elevatedList, condition);
                for (int index = items.Count - 1; index >= 0; index--)
                {
                    items[index].Delete();
                }
                elevatedList.ParentWeb.AllowUnsafeUpdates = false;
            });
            return true;
        }

        /// <summary>
        /// Matches by name and list only, so every version under that name is removed, whatever its
        /// workflow ID.
        /// </summary>
        public bool RemoveWorkflow(string workflowName, string listID)
        {
            SPList list = EnsureList();
            SecurityUtility.RunWithElevatedPrivileges(list, delegate (SPList elevatedList)
            {
                elevatedList.ParentWeb.AllowUnsafeUpdates = true;
                Hashtable condition = new Hashtable();
                condition[FieldWorkflowName] = workflowName;
                condition[FieldAssociatedListID] = listID;
                SPListItemCollection items = GetItems(elevatedList, condition);
                for (int index = items.Count - 1; index >= 0; index--)
                {
                    items[index].Delete();
                }

                elevatedList.ParentWeb.AllowUnsafeUpdates = false;

            });
            return true;
        }

        /// <summary>
        /// Compares case-sensitively: only the exact text "Child" gives Child, and any other value,
        /// null included, falls through to the default case.
        /// </summary>
        public static ActivityRelation ConvertToRelation(string relation)
        {
            switch (relation)
            {
                case "Child":
                    return ActivityRelation.Child;
                default:
                    return ActivityRelation.Atfer;
            }
        }

        /// <summary>
        /// Reads the node, deletes it and then adds it, and each step loads the Draft and saves it
        /// again. The relative path is therefore resolved in a tree that no longer holds the
        /// dragged node. Returns false when the node is missing or the delete fails;
        /// GetActivityNode throws when there is no Draft.
        /// </summary>
        public bool MoveActivity(string workflowID, string dragedActivityIds, string relativeIDs, string relation)
        {
            ActivityNode dragedActivity = GetActivityNode(workflowID, dragedActivityIds);
            if (dragedActivity == null)
            {
                return false;
            }

            bool isDeleteSuccess = DeleteActivity(workflowID, dragedActivityIds);
            if (!isDeleteSuccess)
            {
                return false;
            }

            return AddActivity(workflowID, dragedActivity, relativeIDs, ConvertToRelation(relation));
        }

        /// <summary>
        /// An empty path puts the activity first among the root activities. Child puts it first
        /// among the children of the node at the end of the path. Any other relation puts it just
        /// after that node among its siblings.
        /// </summary>
        public bool AddActivity(string workflowID, ActivityNode activity, string relativeIDs, ActivityRelation relation)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                throw new WorkflowNotExistException();
            }
            //activity add to the root level
            if (string.IsNullOrEmpty(relativeIDs))
            {
                workflow.Activities.Insert(0, activity);
            }
            else
            {
                // The loop keeps the parent one level up. For "A,B" and a relation other than
                // Child, currentActivity is B and beforeCurrentActivity is A, so when B sits at
                // index 2 of A's children the new activity goes to index 3.
                string[] relativeArray = relativeIDs.Split(",".ToCharArray());
                ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == relativeArray[0]);
                ActivityNode beforeCurrentActivity = null;
                for (int index = 1; index < relativeArray.Length; index++)
                {
                    beforeCurrentActivity = currentActivity;
                    currentActivity = currentActivity.Children.Find(p => p.ActivityID == relativeArray[index]);
                }
                //location index with parent activity.
                if (relation == ActivityRelation.Child)
                {
                    currentActivity.Children.Insert(0, activity);
                }
                //location index before or after activity
                else
                {
                    if (beforeCurrentActivity != null)
                    {
                        beforeCurrentActivity.Children.Insert(beforeCurrentActivity.Children.IndexOf(currentActivity) + 1, activity);
                    }
                    else
                    {
                        // For a one-element path there is no parent node, so the sibling list is
                        // the root list: with "A" and A at index 0, the activity is inserted at
                        // index 1.
                        workflow.Activities.Insert(workflow.Activities.IndexOf(currentActivity) + 1, activity);
                    }

                }
            }

            SaveWorkflow(workflow);
            return true;
        }

        /// <summary>
        /// The top label is stored as Title. The method returns false when there is no Draft or
        /// when the path ends on no node, and saves only when it returns true.
        /// </summary>
        public bool RenameActivityLabel(string workflowID, string sequenceActivityID, string top,
            string left,
            string right,
            string bottom)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                return false;
            }
            string[] activityIDArray = sequenceActivityID.Split(",".ToCharArray());
            ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == activityIDArray[0]);
            for (int index = 1; index < activityIDArray.Length; index++)
            {
                currentActivity = currentActivity.Children.Find(p => p.ActivityID == activityIDArray[index]);
            }

            if (currentActivity == null)
            {
                return false;
            }

            currentActivity.Title = top;
            currentActivity.LeftLabel = left;
            currentActivity.Rightlabel = right;
            currentActivity.BottomLabel = bottom;
            SaveWorkflow(workflow);
            return true;
        }

        /// <summary>
        /// Throws when there is no Draft. A path that ends on no node counts as success and returns
        /// true without saving. Otherwise the node is removed from its parent's children, or from
        /// the root list when the path has a single ID.
        /// </summary>
        public bool DeleteActivity(string workflowID, string sequenceActivityID)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                throw new WorkflowNotExistException();
            }

            string[] activityIDArray = sequenceActivityID.Split(",".ToCharArray());
            ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == activityIDArray[0]);
            ActivityNode beforeCurrentActivity = null;
            for (int index = 1; index < activityIDArray.Length; index++)
            {
                beforeCurrentActivity = currentActivity;
                currentActivity = currentActivity.Children.Find(p => p.ActivityID == activityIDArray[index]);
            }
            if (currentActivity == null)
            {
                return true;
            }

            if (beforeCurrentActivity == null)
            {
                workflow.Activities.Remove(currentActivity);
            }
            else
            {
                beforeCurrentActivity.Children.Remove(currentActivity);
            }

            SaveWorkflow(workflow);
            return true;
        }

        /// <summary>
        /// Uses the same path walk as the editors and returns true when it ends on a node; like
        /// DeleteActivity, it throws when there is no Draft.
        /// </summary>
        public bool IsActivityExsit(string workflowID, string sequenceActivityID)
        {
            Model.Workflow workflow = GetWorkflow(workflowID, VersionType.Draft);
            if (workflow == null)
            {
                throw new WorkflowNotExistException();
            }

            string[] activityIDArray = sequenceActivityID.Split(",".ToCharArray());
            ActivityNode currentActivity = workflow.Activities.Find(p => p.ActivityID == activityIDArray[0]);
            for (int index = 1; index < activityIDArray.Length; index++)
            {
                currentActivity = currentActivity.Children.Find(p => p.ActivityID == activityIDArray[index]);
            }

            if (currentActivity == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 添加工作流
        /// </summary>
        /// <param name="workflow"></param>
        /// <returns></returns>
        public bool AddWorkflow(Model.Workflow workflow)
        {
            // Unlike SaveWorkflow, this always adds a new item, without looking up an existing one
            // for the same ID and version and without clearing items of the same name. Two calls
            // for one workflow therefore leave two items, and GetWorkflow reads whichever one the
            // query returns first.
            SPList list = EnsureList();
            SecurityUtility.RunWithElevatedPrivileges(list, delegate (SPList elevatedList)
            {
                SPListItem item = elevatedList.AddItem();
                item[FieldAssociatedListID] = workflow.ListId;
                item[FieldConfiguration] = SerializeUtil.Seralize(workflow);
                item[FieldDescription] = workflow.Description;
                item[FieldVersion] = workflow.Version.ToString();
                item[FieldWebID] = workflow.WebID;
                item[FieldWorkflowID] = workflow.WorkflowId;
                item[FieldWorkflowName] = workflow.WorkflowName;
                item[FieldModifiedBy] = SPContext.Current.Web.CurrentUser;
                elevatedList.ParentWeb.AllowUnsafeUpdates = true;
                item.Update();
                elevatedList.ParentWeb.AllowUnsafeUpdates = false;
            });
            return true;
        }

        /// <summary>
        /// 检测工作流是否存在
        /// </summary>
        /// <param name="workflowName"></param>
        /// <param name="listID"></param>
        /// <returns></returns>
        public bool IsWorkflowExist(string workflowName, string listID)
        {
            // Any item with that name in that list counts, whatever its version or workflow ID.
            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldWorkflowName] = workflowName;
            condition[FieldAssociatedListID] = listID;
            SPListItemCollection spitems = GetItems(list, condition);
            if (spitems.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reopens the site and web by ID inside the elevated block so the list is found, or
        /// created, with elevated rights; the list returned is the current web's. The list indexer
        /// throws when the title is missing, and the catch creates the list then.
        /// </summary>
        private SPList EnsureList()
        {
            SPList list = null;
            // The delegate assigns the captured local, which carries the list's ID out of the
            // elevated block for the final lookup.
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {
                using (SPSite site = new SPSite(SPContext.Current.Site.ID))
                {
                    using (SPWeb repositoryWeb = site.OpenWeb(SPContext.Current.Web.ID))
                    {
                        try
                        {
                            list = repositoryWeb.Lists[RepositoryListName];
                        }
                        catch (Exception)
                        {
                            // The elevated web is handed to CreateRepositoryList, which therefore
                            // adds the list to the current web.
                            list = CreateRepositoryList(repositoryWeb);
                        }
                    }
                }
            });
            // The list is taken from the current web, which stays open after the elevated site
            // and web are disposed.
            return SPContext.Current.Web.Lists[list.ID];
        }

        /// <summary>
        /// Adds a hidden generic list with optional columns: text columns for name, list ID, web
        /// ID, workflow ID and version, a user column for the editor, and two unlimited multi-line
        /// columns. Description allows full HTML; Configuration is plain text and holds the
        /// serialized workflow.
        /// </summary>
        private SPList CreateRepositoryList(SPWeb repositoryWeb)
        {
            SPList list = null;
            SecurityUtility.RunWithElevatedPrivileges(repositoryWeb, delegate (SPWeb web)
            {
                web.AllowUnsafeUpdates = true;

                SPListCollection lists = web.Lists;
                Guid listId = lists.Add(RepositoryListName, "ElriFen.Workflow Repository List",
                        SPListTemplateType.GenericList);
                // The new list is fetched by the GUID that Add returned, so the field changes
                // below apply to this exact list.
                list = lists[listId];
                list.Hidden = true;
                SPFieldCollection fields = list.Fields;
                fields.Add(FieldWorkflowName, SPFieldType.Text, false);
                fields.Add(FieldAssociatedListID, SPFieldType.Text, false);
                fields.Add(FieldWebID, SPFieldType.Text, false);
                fields.Add(FieldWorkflowID, SPFieldType.Text, false);
                fields.Add(FieldVersion, SPFieldType.Text, false);
                fields.Add(FieldModifiedBy, SPFieldType.User, false);

                // CreateNewField takes the type name "Note" and a display name; the cast exposes
                // the multi-line settings that are set before Add.
                SPFieldMultiLineText descriptionField = fields.CreateNewField(SPFieldType.Note.ToString(),
                    FieldDescription) as SPFieldMultiLineText;
                descriptionField.UnlimitedLengthInDocumentLibrary = true;
                descriptionField.RichText = true;
                descriptionField.RichTextMode = SPRichTextMode.FullHtml;
                fields.Add(descriptionField);

                SPFieldMultiLineText configurationField = fields.CreateNewField(SPFieldType.Note.ToString(),
                    FieldConfiguration) as SPFieldMultiLineText;
                configurationField.UnlimitedLengthInDocumentLibrary = true;
                configurationField.RichText = false;
                fields.Add(configurationField);

                // Update writes the Hidden flag to the list.
                list.Update();
                web.AllowUnsafeUpdates = false;
            });

            return list;

        }

        /// <summary>
        /// Nests the conditions to the left: one key gives &lt;Eq&gt;a&lt;/Eq&gt;, two give
        /// &lt;And&gt;a b&lt;/And&gt;, and three give &lt;And&gt;&lt;And&gt;a b&lt;/And&gt;
        /// c&lt;/And&gt;. Hashtable key order is not fixed, but AND does not depend on it. Every
        /// value is compared with Value Type='Text'.
        /// </summary>
        private SPListItemCollection GetItems(SPList list, Hashtable condition)
        {
            SPQuery query = new SPQuery();
            string queryCondition = string.Empty;
            foreach (string name in condition.Keys)
            {
                // The collection is indexed by the name used when the field was created; the CAML
                // FieldRef needs the internal name this lookup returns.
                string internalName = list.Fields[name].InternalName;
                // Escape keeps the value from breaking the XML: a name such as "A&B" is sent as
                // "A&amp;B".
                string value = SecurityElement.Escape(condition[name].ToString());

                if (!string.IsNullOrEmpty(queryCondition))
                {
                    queryCondition = "<And>" + queryCondition + "<Eq><FieldRef Name='" + internalName +
                                     "'/><Value Type='Text'>" + value + "</Value></Eq></And>";
                }
                else
                {
                    queryCondition = "<Eq><FieldRef Name='" + internalName + "'/><Value Type='Text'>" +
                                     value + "</Value></Eq>";
                }
            }
            // The finished query is wrapped in Where; no ViewFields or RowLimit is set, so the
            // list's defaults apply.
            query.Query = "<Where>" + queryCondition + "</Where>";
            return list.GetItems(query);
        }

        /// <summary>
        /// Every version of one workflow ID is flattened into strings. A null Description becomes
        /// an empty string, while the other columns are read directly with ToString, and Modified
        /// is read through its built-in field ID.
        /// </summary>
        public List<WorkflowConfigItem> GetWorkflowConfigItems(string workflowID)
        {
            List<WorkflowConfigItem> items = new List<WorkflowConfigItem>();
            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldWorkflowID] = workflowID;
            SPListItemCollection spitems = GetItems(list, condition);
            foreach (SPListItem item in spitems)
            {
                items.Add(new WorkflowConfigItem()
                {
                    AssociatedListID = item[FieldAssociatedListID].ToString(),
                    Configuration = item[FieldConfiguration].ToString(),
                    Description = item[FieldDescription] == null ? string.Empty : item[FieldDescription].ToString(),
                    Modified = item[SPBuiltInFieldId.Modified].ToString(),
                    ModifiedBy = item[FieldModifiedBy].ToString().Split('#')[1],
                    Version = item[FieldVersion].ToString(),
                    WebID = item[FieldWebID].ToString(),
                    WorkflowID = item[FieldWorkflowID].ToString(),
                    WorkflowName = item[FieldWorkflowName].ToString()
                });
            }

            return items;
        }

        /// <summary>
        /// Gives the same projection as GetWorkflowConfigItems, filtered on version alone, so items
        /// from every associated list are returned.
        /// </summary>
        public List<WorkflowConfigItem> GetWorkflowConfigItemsByVersion(VersionType versionType)
        {
            List<WorkflowConfigItem> items = new List<WorkflowConfigItem>();
            SPList list = EnsureList();
            Hashtable condition = new Hashtable();
            condition[FieldVersion] = versionType.ToString();
            SPListItemCollection spitems = GetItems(list, condition);
            foreach (SPListItem item in spitems)
            {
                items.Add(new WorkflowConfigItem()
                {
                    AssociatedListID = item[FieldAssociatedListID].ToString(),
                    Configuration = item[FieldConfiguration].ToString(),
                    Description = item[FieldDescription] == null ? string.Empty : item[FieldDescription].ToString(),
                    Modified = item[SPBuiltInFieldId.Modified].ToString(),
                    ModifiedBy = item[FieldModifiedBy].ToString().Split('#')[1],
                    Version = item[FieldVersion].ToString(),
                    WebID = item[FieldWebID].ToString(),
                    WorkflowID = item[FieldWorkflowID].ToString(),
                    WorkflowName = item[FieldWorkflowName].ToString()
                });
            }

            return items;
        }

    }

}
