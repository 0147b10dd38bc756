using System.Collections.Generic;
using System.Runtime.Serialization;



namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// What the filter control shows and the conditions the user chose.
    /// </summary>
    [DataContract]
    public class FilterContext
    {
        [DataMember(Name = "ShowInWebPart", IsRequired = true)]
        public bool ShowInWebPart;
        [DataMember(Name = "Condition", IsRequired = true)]//This is used to show the user choose comdition in control.
        public IList<FilterCondition> Condition;
        /// <summary>
        /// Optional; when it is absent, the enum's default value is used.
        /// </summary>
        [DataMember(Name = "FilterLogic", IsRequired = false)]
        public FilterLogicType FilterLogic;


    }
}
