// Stand-in for SharePoint (Microsoft.SharePoint.Workflow): workflow tasks are items of the task list;
// their extended properties are kept in the item's property bag (keys without a column of that name).
using System;
using System.Collections;

namespace Microsoft.SharePoint.Workflow
{
    public static class SPWorkflowTask
    {
        public static Hashtable GetExtendedPropertiesAsHashtable(SPListItem task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            Hashtable result = new Hashtable();
            foreach (DictionaryEntry entry in task.Properties)
            {
                result[entry.Key] = entry.Value;
            }
            return result;
        }

        // Values whose key names a column of the task list go to that column, the rest to the extended
        // properties; the task is then saved.
        public static bool AlterTask(SPListItem task, Hashtable htData, bool fSynchronous)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            if (htData != null)
            {
                Hashtable properties = task.Properties;
                foreach (DictionaryEntry entry in htData)
                {
                    string key = Convert.ToString(entry.Key);
                    if (task.Fields.ContainsField(key))
                    {
                        task[key] = entry.Value;
                    }
                    else
                    {
                        properties[key] = entry.Value == null ? null : Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            task.Update();
            return true;
        }
    }
}
