/*
 * Provides two static helpers for the workflow feature. One turns a SharePoint list's field
 * collection into a three-column DataTable of ID, Name and Type strings, keeping only fields that
 * FieldUtility.IsNormalField accepts. The other maps an activity type id to a new IActivityAdapter
 * instance by finding the configured activity definition and instantiating the type it names, and
 * yields null when any step of that lookup fails.
 */
namespace ElriFen.Workflow.Common
{
    using System;
    using System.Data;

    using Microsoft.SharePoint;
    using ElriFen.SharePoint;

    /// <summary>
    /// ListFieldsOperate.cs
    /// </summary>
    public class ListFieldsOperate
    {
        /// <summary>
        /// Get all the field data.
        /// </summary>
        /// <param name="list">The SharePoint List object</param>
        /// <returns>The data become datatable.</returns>
        public static DataTable GetFilesData(SPList list)
        {
            // The table comes from BulidTable, so its columns are exactly ID, Name and Type. A row
            // is created for every field, but only rows for accepted fields are added; the others
            // are left detached and dropped.
            DataTable dt = BulidTable();
            SPFieldCollection fields = list.Fields;
            DataRow dr;
            foreach (SPField field in fields)
            {
                dr = dt.NewRow();
                if (FieldUtility.IsNormalField(field))
                {
                    // All three values are stored as strings, for example the field type enum name
                    // such as "Text", because BulidTable declares untyped string columns.
                    dr["ID"] = field.Id.ToString();
                    dr["Name"] = field.Title;
                    dr["Type"] = field.Type.ToString();
                    dt.Rows.Add(dr);
                }
            }

            return dt;
        }

        /// <summary>
        /// Not Used
        /// </summary>
        public void FieldType()
        {
        }

        /// <summary>
        /// Splits the string type of the SharePoint List.
        /// </summary>
        /// <param name="returnValue">input string</param>
        /// <param name="operate">split character</param>
        /// <returns>splited string</returns>
        public static string[] SpListString(string returnValue, char operate)
        {
            // Null input throws a NullReferenceException; an input without the separator comes
            // back as a one-element array holding the whole string.
            return returnValue.Split(operate);
        }

        /// <summary>
        /// Bulids the storge table.
        /// </summary>
        /// <returns>return the table</returns>
        public static DataTable BulidTable()
        {
            // The table is always named "FieldsTable", and columns added without a type default to
            // string.
            DataTable dt = new DataTable("FieldsTable");
            dt.Columns.Add("ID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Type");
            return dt;
        }
    }

    public class AdapterSelecter
    {
        public static ElriFen.Workflow.Adapter.IActivityAdapter GetAdapter(string activityTypeId)
        {
            ElriFen.Workflow.Adapter.IActivityAdapter adapter = null;

            // The first definition whose typeId equals the given id wins; an unknown id leaves
            // adapter null.
            ElriFen.Workflow.Model.Activity activityEntityType = Configuration.ActivityDefinitions.Find(activity => activity.typeId == activityTypeId);
            if (activityEntityType != null)
            {
                // Type.GetType returns null for a name it cannot resolve, and without an
                // assembly-qualified name it only searches the calling assembly and mscorlib.
                Type adapterType = System.Type.GetType(activityEntityType.type);

                if (adapterType != null)
                {
                    // The type needs a public parameterless constructor; if it does not implement
                    // IActivityAdapter, the "as" cast yields null instead of throwing.
                    adapter = Activator.CreateInstance(adapterType) as ElriFen.Workflow.Adapter.IActivityAdapter;
                }
            }

            return adapter;
        }
    }
}
