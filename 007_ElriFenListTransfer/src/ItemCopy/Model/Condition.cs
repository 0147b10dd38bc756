/*
 * Holds a serializable copy condition: an on/off switch, a category, and separate basic and
 * advanced values that are stored independently of the chosen category.
 */
using System;

namespace ElriFen.ListTransfer.ItemCopy.Model
{    
    /// <summary>
    /// Defines a copy condition
    /// </summary>
    [Serializable]
    public class Condition
    {
        /// <summary>
        /// A new condition starts disabled.
        /// </summary>
        bool enabled = false;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        /// <summary>
        /// A new condition starts in the Basic category.
        /// </summary>
        ConditionCategory category = ConditionCategory.Basic;
        public ConditionCategory Category
        {
            get { return category; }
            set { category = value; }
        }

        string basicValue;

        public string BasicValue
        {
            get { return basicValue; }
            set { basicValue = value; }
        }

        string advancedValue;

        public string AdvancedValue
        {
            get { return advancedValue; }
            set { advancedValue = value; }
        }
    }
}
