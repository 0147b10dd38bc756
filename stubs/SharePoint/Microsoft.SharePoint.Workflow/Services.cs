// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): the local services a workflow's activities
// call; SPWorkflowManager adds its implementations to the workflow runtime.
using System;
using System.Collections.Specialized;

namespace Microsoft.SharePoint.Workflow
{
    public interface ISharePointService
    {
        void SendEmail(Guid workflowId, bool includeStatus, StringDictionary headers, string body);
    }

    public interface ITaskService
    {
        int CreateTaskWithContentType(Guid taskId, SPWorkflowTaskProperties properties, string taskContentTypeId, HybridDictionary specialPermissions);
    }

    public interface IListItemService
    {
        void InitializeForEvent(Guid id, Guid listId, int itemId);
    }
}
