using System;

namespace ElriFen.ListTransfer.Common
{
    /// <summary>
    /// Comparision Oprators
    /// </summary>
    public enum CamlComparision
    {
        /// <summary>
        /// Equal
        /// </summary>
        Eq,
        /// <summary>
        /// Not Equal
        /// </summary>
        Neq,
        /// <summary>
        /// Less Than
        /// </summary>
        Lt,
        /// <summary>
        /// Less Than and Equal
        /// </summary>
        Leq,
        /// <summary>
        /// Greater Than
        /// </summary>
        Gt,
        /// <summary>
        /// Greater Than and Equal
        /// </summary>
        Geq,
        /// <summary>
        /// Is Null
        /// </summary>
        IsNull,
        /// <summary>
        /// Begins With
        /// </summary>
        BeginsWith,
        /// <summary>
        /// Contains
        /// </summary>
        Contains,
    }
    /// <summary>
    /// Data type of CAML filter
    /// </summary>
    public enum CamlDataType
    {
        /// <summary>
        /// Text
        /// </summary>
        Text,
        /// <summary>
        /// Datetime
        /// </summary>
        DateTime,
        /// <summary>
        /// Guid
        /// </summary>
        Guid,
        /// <summary>
        /// Counter
        /// </summary>
        Counter,
    }
}
