/*
 * A named, serializable group of activities; only index is left out of runtime serialization.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class Catalog
    {
        [NonSerialized]
        public int index;

        public List<Activity> activities { get; set; }

        public string name { get; set; }

        /// <summary>
        /// Starts with an empty list, so activities is not null right after construction.
        /// </summary>
        public Catalog()
        {
            activities = new List<Activity>();
        }

        public Catalog(string name)
            : this()
        {
            this.name = name;
        }
    }
}
