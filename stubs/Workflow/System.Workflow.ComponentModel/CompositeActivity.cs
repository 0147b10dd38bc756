// Stand-in for WF3 (System.Workflow.ComponentModel): an activity that holds child activities.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Workflow.ComponentModel
{
    public class CompositeActivity : Activity
    {
        internal List<Activity> dynamicActivities = new List<Activity>();

        public CompositeActivity()
        {
            Activities = new ActivityCollection(this);
        }

        public CompositeActivity(string name)
            : base(name)
        {
            Activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities { get; private set; }

        public ReadOnlyCollection<Activity> EnabledActivities
        {
            get
            {
                List<Activity> enabled = new List<Activity>();
                foreach (Activity activity in Activities)
                {
                    if (activity.Enabled)
                    {
                        enabled.Add(activity);
                    }
                }
                return enabled.AsReadOnly();
            }
        }

        // Designer code sets it around building the tree; the stand-in lets the tree change at any time.
        protected internal bool CanModifyActivities { get; set; }

        // The copies of a child that run in dynamic execution contexts right now.
        protected Activity[] GetDynamicActivities(Activity activity)
        {
            List<Activity> result = new List<Activity>();
            foreach (Activity dynamicActivity in dynamicActivities)
            {
                if (dynamicActivity.Template == activity)
                {
                    result.Add(dynamicActivity);
                }
            }
            return result.ToArray();
        }

        internal override Activity CloneActivity()
        {
            CompositeActivity clone = (CompositeActivity)base.CloneActivity();
            clone.dynamicActivities = new List<Activity>();
            clone.Activities = new ActivityCollection(clone);
            foreach (Activity child in Activities)
            {
                clone.Activities.Add(child.CloneActivity());
            }
            return clone;
        }

        internal override void ResetStatus()
        {
            base.ResetStatus();
            dynamicActivities.Clear();
            foreach (Activity child in Activities)
            {
                child.ResetStatus();
            }
        }
    }

    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Internal in this stub, unlike WF3, where looking up a child by name through the
        /// collection is public.
        /// </summary>
        internal Activity this[string key]
        {
            get
            {
                foreach (Activity activity in this)
                {
                    if (activity.Name == key)
                    {
                        return activity;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Activity item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Activity item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Activity activity in this)
            {
                activity.Parent = null;
            }
            base.ClearItems();
        }
    }
}
