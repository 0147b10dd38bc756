// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): identifies a list item in a workflow.
using System;

namespace Microsoft.SharePoint.Workflow
{
    [Serializable]
    public class SPItemKey
    {
        public SPItemKey(Guid listId, int itemId)
        {
            ListId = listId;
            ItemId = itemId;
        }

        public Guid ListId { get; private set; }

        public int ItemId { get; private set; }
    }
}
