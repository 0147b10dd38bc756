/*
 * Pairs a background and a foreground color with a FilterCondition, serialized as a data contract
 * in which all three members are required.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    [DataContract]
    public class CalendarItemStyleRule
    {
        [DataMember(Name = "BackgroundColor", IsRequired = true)]
        public string BackgroundColor { get; set; }
        [DataMember(Name = "ForeColor", IsRequired = true)]
        public string ForeColor { get; set; }
        [DataMember(Name = "Condition", IsRequired = true)]
        public FilterCondition Condition { get; set; }
    }
}
