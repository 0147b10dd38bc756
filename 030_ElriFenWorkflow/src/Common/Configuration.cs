/*
 * Holds the fixed list of workflow activities and builds the toolbox view of them. Each entry
 * names its adapter by full type name in a string, which the compiler does not check against the
 * adapter classes. Image paths are joined from ImagePath. ClassfiedActivities leaves out hidden
 * entries such as Branch, groups the rest by catalog and sorts them, building a new Catalogs on
 * every read.
 */
using System.Collections.Generic;
using ElriFen.Workflow.Model;

namespace ElriFen.Workflow.Common
{
    /// <summary>
    /// The activities the designer offers: each has a type id (kept in the stored workflow), the
    /// adapter type that joins its designer, runtime activity and settings, and its toolbox place.
    /// </summary>
    public static class Configuration
    {
        public static readonly string RibbonPath = "/_layouts/ElriFen.Workflow/Ribbon/";

        private const string ImagePath = "/_layouts/ElriFen.Workflow/Images/Activities/";

        /// <summary>
        /// The index is a place within its catalog: Flow 1 to 4, Tasks 1 to 3, Data 1. Branch
        /// reuses Conditional.png and is hidden from the toolbox.
        /// </summary>
        private static readonly List<Activity> activityDefinitions = new List<Activity>
        {
            Define("Conditional", "Condition", "ElriFen.Workflow.Adapter.ConditionalActivityAdapter", "Flow", 1, "Conditional.png"),
            Define("Loop", "Loop", "ElriFen.Workflow.Adapter.LoopActivityAdapter", "Flow", 2, "Loop.png"),
            Define("Branch", "Branch", "ElriFen.Workflow.Adapter.BranchActivityAdapter", "Flow", 3, "Conditional.png", false),
            Define("Delay", "Delay", "ElriFen.Workflow.Adapter.DelayActivityAdapter", "Flow", 4, "Delay.png"),
            Define("Approval", "Approval", "ElriFen.Workflow.Adapter.ApprovalActivityAdapter", "Tasks", 1, "Approval.png"),
            Define("SendEmail", "Send E-mail", "ElriFen.Workflow.Adapter.SendEmailActivityAdapter", "Tasks", 2, "Email.png"),
            Define("RequestData", "Request Data", "ElriFen.Workflow.Adapter.RequestDataActivityAdapter", "Tasks", 3, "RequestDataActivity.png"),
            Define("QueryData", "Query Data", "ElriFen.Workflow.Adapter.QueryDataActivityAdapter", "Data", 1, "QueryData.png"),
        };

        /// <summary>
        /// Returns the shared list itself, so a caller's Add or Remove changes what every later
        /// read and ClassfiedActivities see.
        /// </summary>
        public static List<Activity> ActivityDefinitions
        {
            get { return activityDefinitions; }
        }

        /// <summary>The visible activities grouped by catalog, sorted by catalog name and index.</summary>
        public static Catalogs ClassfiedActivities
        {
            get
            {
                Catalogs catalogs = new Catalogs();
                foreach (Activity activity in activityDefinitions)
                {
                    // Hidden entries stay in ActivityDefinitions but are never grouped into the
                    // toolbox.
                    if (activity.visible)
                    {
                        catalogs.GroupActivity(activity);
                    }
                }
                catalogs.SortAll();
                return catalogs;
            }
        }

        /// <summary>
        /// For example, Define("Loop", ..., "Loop.png") sets both image and iconImage to
        /// "/_layouts/ElriFen.Workflow/Images/Activities/Loop.png". The visible flag defaults to
        /// true.
        /// </summary>
        private static Activity Define(string typeId, string name, string adapterType, string catalog, int index, string image, bool visible = true)
        {
            return new Activity
            {
                typeId = typeId,
                name = name,
                type = adapterType,
                catalog = catalog,
                index = index,
                image = ImagePath + image,
                iconImage = ImagePath + image,
                visible = visible
            };
        }
    }
}
