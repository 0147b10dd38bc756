/*
 * Turns an object graph into JavaScript literal text by reflection, with names and strings in
 * single quotes. ToJSON picks a format from the runtime type and recurses into arrays, enumerables
 * and the public properties and fields of serializable objects, which PropsFieldsToJSON writes
 * between the braces that ToJSON adds.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// JSONのパーサー。
    /// </summary>
    public sealed class JsonConverter
    {
        /// <summary>
        /// Convert object's properties and variables into JSON.
        /// </summary>
        /// <param name="sb">StringBuilder to append JSON output</param>
        /// <param name="o">Object to output as JSON</param>
        public static void PropsFieldsToJSON(ref StringBuilder sb, object o)
        {
            // Writes no leading comma, for an object's first member list.
            PropsFieldsToJSON(ref sb, o, false);
        }

        /// <summary>
        /// Convert object's properties and variables into JSON.
        /// </summary>
        /// <param name="sb">StringBuilder to append JSON output</param>
        /// <param name="o">Object to output as JSON</param>
        /// <param name="writeSeperator">True to output seperator</param>
        public static void PropsFieldsToJSON(ref StringBuilder sb, object o, bool writeSeperator)
        {
            bool propsWritten = false;
            // Only public properties are found; e.g. MenuItemData yields its three string
            // properties.
            PropertyInfo[] properties = o.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].CanRead)
                {
                    if (i == 0)
                    {
                        if (writeSeperator) sb.Append(",");
                    }
                    propsWritten = true;

                    sb.Append(@"'" + properties[i].Name + @"':");

                    // A getter that throws writes null for that member and the output carries on.
                    try
                    {
                        ToJSON(ref sb, properties[i].GetValue(o, null));
                    }
                    catch (Exception)
                    {
                        sb.Append(@"null");
                    }

                    if (i < properties.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
            }

            // Public fields only, so private backing fields such as valueFieldID do not appear
            // alongside their properties.
            FieldInfo[] fields = o.GetType().GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                if (i == 0)
                {
                    // A comma is needed before the first field when properties were already
                    // written or the caller asked for a separator.
                    if (propsWritten || writeSeperator) sb.Append(",");
                }

                sb.Append(@"'" + fields[i].Name + @"':");

                ToJSON(ref sb, fields[i].GetValue(o));

                if (i < fields.Length - 1)
                {
                    sb.Append(",");
                }
            }
        }

        /// <summary>
        /// 引数で渡されたインスタンスをJSON形式の文字列に変換する。
        /// </summary>
        /// <param name="o">変換元となるインスタンス</param>
        /// <returns>JSON形式の文字列</returns>
        internal static string ToJSON(object o)
        {
            // Uses a builder local to this call, so concurrent calls do not share output.
            StringBuilder sb = new StringBuilder();
            ToJSON(ref sb, o);
            return sb.ToString();
        }

        /// <summary>
        /// Convert any object into a JSON string
        /// </summary>
        /// <param name="sb">The string builder instance to which output will be appended</param>
        /// <param name="o">Object to convert into JSON</param>
        public static void ToJSON(ref StringBuilder sb, object o)
        {
            if (o == null)
            {
                sb.Append(@"null");
                return;
            }

            Type t = o.GetType();
            // Arrays are tested first, so a string[] becomes ['a','b'] rather than going through
            // the serializable branches.
            if (t.IsArray)
            {
                Array a = (Array)o;
                sb.Append(@"[");
                for (int i = 0; i < a.Length; i++)
                {
                    ToJSON(ref sb, a.GetValue(i));

                    if (i < a.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
                sb.Append(@"]");
            }
            else if (t == typeof(Byte))
            {
                sb.Append(((Byte)o).ToString());
            }
            else if (t == typeof(SByte))
            {
                sb.Append(((SByte)o).ToString());
            }
            else if (t == typeof(Int16) || t == typeof(Int32) || t == typeof(Int64) || t == typeof(UInt16) || t == typeof(UInt32) || t == typeof(UInt64))
            {
                sb.Append(o.ToString());
            }
            else if (t == typeof(Boolean))
            {
                // Boolean.ToString gives True or False, lowered here to true or false.
                sb.Append(o.ToString().ToLower());
            }
            else if (t == typeof(Double) || t == typeof(Decimal) || t == typeof(float))
            {
                // Under a culture with a decimal comma, 1,5 becomes 1.5.
                sb.Append(o.ToString().Replace(",", "."));
            }
            else if (t == typeof(String) || t == typeof(Char))
            {
                // Backslashes are escaped before the other replacements so the backslashes those
                // add are not doubled; e.g. it's becomes 'it\'s'.
                sb.Append(@"'" + o.ToString().Replace(@"\", @"\\").Replace("\r", @"\r").Replace("\n", @"\n").Replace(@"'", @"\'") + @"'");
            }
            else if (t == typeof(Guid))
            {
                sb.Append(@"'" + o.ToString() + @"'");
            }
            else if (t.IsEnum)
            {
                // Enums are written as their quoted name from ToString, not their integer.
                sb.Append(@"'" + o.ToString() + @"'");
            }
            else if (t.IsSerializable && o is IEnumerable)
            {
                sb.Append(@"[");
                bool first = true;
                foreach (object item in (IEnumerable)o)
                {
                    if (!first) sb.Append(",");
                    first = false;
                    ToJSON(ref sb, item);
                }
                sb.Append(@"]");
            }
            else if (t.IsSerializable && t != typeof(DateTime))
            {
                sb.Append("{");
                PropsFieldsToJSON(ref sb, o);
                sb.Append("}");
            }
            else
            {
                // Any other value, including non-serializable objects, is written as its escaped
                // ToString text.
                sb.Append(@"'" + o.ToString().Replace(@"\", @"\\").Replace("\r", @"\r").Replace("\n", @"\n").Replace(@"'", @"\'") + @"'");
            }
        }
    }

}
