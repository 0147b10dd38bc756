/*
 * Groups workflow activity definitions into named catalogs and orders them. GroupActivity files
 * each activity under the catalog whose name matches the activity's catalog, creating that catalog
 * on first use. SortAll then orders the activities in each catalog by index and the catalogs by
 * name.
 */
namespace ElriFen.Workflow.Model
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Encapsulate the objects of catalogs.xml file.
    /// </summary>
    [Serializable] // Need a serializable for the purpose of the serialization/deserialization
    public class Catalogs : System.Collections.Generic.List<Catalog>
    {
        /// <summary>
        /// Collect the activity according catalog.
        /// </summary>
        /// <param name="activity">Activity property</param>
        public void GroupActivity(Activity activity)
        {
            // Catalog names are matched exactly, and adding the same activity twice stores it
            // twice.
            Catalog currentCatalog = this.Find(c => c.name == activity.catalog);

            if (currentCatalog == null)
            {
                currentCatalog = new Catalog(activity.catalog);
                this.Add(currentCatalog);
            }

            currentCatalog.activities.Add(activity);
        }

        /// <summary>
        /// Sorts all.
        /// </summary>
        public void SortAll()
        {
            // sorts activity's index ascend
            foreach (Catalog catalog in this)
            {
                if (catalog.activities != null)
                {
                    // Catalogs with a null activities list are skipped. Activities with indexes 3,
                    // 1, 2 end up ordered 1, 2, 3.
                    catalog.activities.Sort((x, y) => x.index.CompareTo(y.index));
                }
            }

            // sorts catalog's name ascend
            this.Sort((x, y) => x.name.CompareTo(y.name));
        }
    }
}
