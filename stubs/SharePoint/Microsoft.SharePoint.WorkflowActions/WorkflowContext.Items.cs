// Stand-in for SharePoint (Microsoft.SharePoint.WorkflowActions): the items of a workflow context.
using System;

namespace Microsoft.SharePoint.WorkflowActions
{
    public partial class WorkflowContext
    {
        public SPListItem GetListItem(SPList list, int id)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            return list.GetItemById(id);
        }
    }
}
