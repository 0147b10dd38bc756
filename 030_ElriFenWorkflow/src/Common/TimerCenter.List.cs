using System;
using Microsoft.SharePoint;

namespace ElriFen.Workflow.Common
{
    internal partial class TimerCenter
    {
        /// <summary>
        /// Creates the hidden subscription list that the timer job reads: one item per waiting
        /// time event, with the date it was subscribed and the date it is due.
        /// </summary>
        internal static SPList CreateTimerCenterJobList(SPWeb web)
        {
            bool allowUnsafe = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;
            try
            {
                Guid listId = web.Lists.Add(ElriFenTimerCenterJob, string.Empty, SPListTemplateType.GenericList);
                SPList list = web.Lists[listId];
                list.Hidden = true;
                list.Fields.Add(FieldSubscribeDate, SPFieldType.Text, false);
                list.Fields.Add(FieldDueDate, SPFieldType.DateTime, true);
                list.Update();
                return list;
            }
            finally
            {
                web.AllowUnsafeUpdates = allowUnsafe;
            }
        }
    }
}
