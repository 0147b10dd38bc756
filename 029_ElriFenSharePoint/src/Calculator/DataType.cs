/*
 * Wraps a computed value in a class chosen by the SharePoint field type it came from. Boolean
 * fields become TypeBoolean, User fields become TypeUser, and every other field type becomes a
 * plain DataType. GetDataType and Create use the same switch, so the type reported before a
 * calculation matches the object built after it. Keep the two in step when adding a case.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.Core.Calculator.DataTypes
{
    /// <summary>
    /// A value computed by an ExpressionTree; the class tells its type.
    /// </summary>
    public class DataType
    {
        private readonly object value;

        public DataType(object value)
        {
            this.value = value;
        }

        public object GetValue()
        {
            return value;
        }

        /// <summary>
        /// Gives the class without building a value. For example, SPFieldType.User gives TypeUser
        /// and SPFieldType.Text falls to the default, DataType.
        /// </summary>
        internal static Type GetDataType(SPFieldType fieldType)
        {
            switch (fieldType)
            {
                case SPFieldType.Boolean:
                    return typeof(TypeBoolean);
                case SPFieldType.User:
                    return typeof(ElriFen.SharePoint.Calculator.Type.TypeUser);
                default:
                    return typeof(DataType);
            }
        }

        internal static DataType Create(SPFieldType fieldType, object value)
        {
            switch (fieldType)
            {
                case SPFieldType.Boolean:
                    // Convert.ToBoolean turns a null value into false. It throws FormatException
                    // on a string other than "True" or "False" (in any case).
                    return new TypeBoolean(Convert.ToBoolean(value));
                case SPFieldType.User:
                    return new ElriFen.SharePoint.Calculator.Type.TypeUser(value);
                default:
                    return new DataType(value);
            }
        }
    }

    public class TypeBoolean : DataType
    {
        public TypeBoolean(bool value)
            : base(value)
        {
        }
    }
}
