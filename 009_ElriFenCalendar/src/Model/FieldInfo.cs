/*
 * Serializable field descriptor holding an internal name, display name, type string, group name
 * and a list of FieldOption entries, each with a name, value and display name.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class FieldInfo
    {
        private string displayName;
        public string InternalName
        {
            get;
            set;
        }
        public string DisplayName
        {
            // Falls back to InternalName when no display name, or an empty one, has been set, so
            // the result is null only when both are.
            get
            {
                if (string.IsNullOrEmpty(this.displayName))
                {
                    return this.InternalName;
                }
                return this.displayName;
            }
            set
            {
                this.displayName = value;
            }
        }
        public string TypeAsString
        {
            get;
            set;
        }
        public string GroupName
        {
            get;
            set;
        }
        public List<FieldOption> Options = new List<FieldOption>();
    }

    [Serializable]
    public class FieldOption
    {

        public string Name { get; set; }
        public string Value { get; set; }
        public string DisplayName { get; set; }
    }
}
