/*
 * Serializable data contract for one filter rule: column, operator string, data type, display
 * name, optional values, optional Idenfitier and Id, and a FilterLogicType linking it to the
 * condition before it.
 */
using System;
using System.Runtime.Serialization;
using ElriFen.Calendar.Model;
using System.Web;


namespace ElriFen.Calendar.Model
{
    [Serializable]
    [DataContract]
    public class FilterCondition
    {
        /// <summary>
        /// Data member names equal the property names. Column, Operator, DataType and DisplayName
        /// are required when deserializing; the rest may be absent.
        /// </summary>
        [DataMember(Name = "Column", IsRequired = true)]
        public string Column { get; set; }
        [DataMember(Name = "Operator", IsRequired = true)]
        public string Operator { get; set; }
        [DataMember(Name = "DataType", IsRequired = true)]
        public string DataType { get; set; }
        [DataMember(Name = "DisplayName", IsRequired = true)]
        public string DisplayName { get; set; }

        [DataMember(Name = "Value", IsRequired = false)]//value is null if the operator is Empty or Nonempty.
        public string[] Value { get; set; }
        [DataMember(Name = "Idenfitier", IsRequired = false)]
        public string Idenfitier { get; set; }

        [DataMember(Name = "Id", IsRequired = false)]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// depend on the previous condition
        /// </summary>
        [DataMember(Name = "LogicChar", IsRequired = false)]
        public FilterLogicType LogicChar
        {
            get;
            set;
        }
    }
}
