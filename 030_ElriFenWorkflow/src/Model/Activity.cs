/*
 * Carries one activity's name, image, type id and icon image as serializable properties; the
 * public fields marked NonSerialized are skipped by formatter-based serialization and keep their
 * defaults after deserialization.
 */
using System;

namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class Activity
    {
        [NonSerialized]
        public String type;
        [NonSerialized]
        public int index;
        [NonSerialized]
        public String catalog;
        [NonSerialized]
        public bool commonlyUsed;
        [NonSerialized]
        public bool visible;

        public string name { get; set; }
        public string image { get; set; }
        public string typeId { get; set; }
        public string iconImage { get; set; }

        public Activity()
        {
        }
    }
}
