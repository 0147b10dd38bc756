// Stand-in for SharePoint's workflow services: creating tasks in the workflow's task list.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Microsoft.SharePoint.Workflow
{
    internal sealed partial class SPWorkflowServices : ITaskService
    {
        public int CreateTaskWithContentType(Guid taskId, SPWorkflowTaskProperties properties, string taskContentTypeId, HybridDictionary specialPermissions)
        {
            SPList taskList = this.properties.TaskList;
            if (taskList == null)
            {
                throw new InvalidOperationException("The workflow has no task list.");
            }
            SPListItem task = taskList.Items.Add();
            if (!string.IsNullOrEmpty(taskContentTypeId) && taskList.ContentTypes.BestMatch(new SPContentTypeId(taskContentTypeId)) != SPContentTypeId.Empty)
            {
                task["ContentTypeId"] = taskList.ContentTypes.BestMatch(new SPContentTypeId(taskContentTypeId)).ToString();
            }
            Set(taskList, task, "Title", properties.Title);
            Set(taskList, task, "AssignedTo", properties.AssignedTo);
            Set(taskList, task, "WorkflowInstanceID", this.properties.WorkflowId.ToString("B"));
            Set(taskList, task, "WorkflowListId", this.properties.ListId.ToString("B"));
            Set(taskList, task, "WorkflowItemId", this.properties.ItemId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Set(taskList, task, "TaskId", taskId.ToString("B"));
            Hashtable extended = task.Properties;
            foreach (DictionaryEntry entry in properties.ExtendedProperties)
            {
                extended[entry.Key] = entry.Value == null ? null : Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            task.Update();
            return task.ID;
        }

        // The task list gets a text column for a value it has no column for.
        private static void Set(SPList list, SPListItem item, string name, string value)
        {
            if (value == null)
            {
                return;
            }
            if (!list.Fields.ContainsField(name))
            {
                list.Fields.Add(name, SPFieldType.Note, false);
            }
            item[name] = value;
        }
    }
}
