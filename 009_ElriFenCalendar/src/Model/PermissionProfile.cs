/*
 * Serializable permission settings: ByDefault starts true and People starts as an empty list of
 * strings. Both setters replace the value outright, so assigning null to People leaves it null.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class PermissionProfile
    {
        private bool byDefault = true;
        public bool ByDefault
        {
            get
            {
                return this.byDefault;
            }
            set
            {
                this.byDefault = value;
            }
        }

        private List<string> people = new List<string>();
        public List<string> People
        {
            get
            {
                return this.people;
            }
            set
            {
                this.people = value;
            }
        }
    }
}
