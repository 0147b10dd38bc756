/*
 * Decides whether a single field value satisfies a FilterCondition, and converts condition values
 * between a site's regional format and invariant format. IsValueMeet turns the value and the
 * condition's first stored value into typed operands according to DataType. It then hands them to
 * the first entry in Comparisons whose CanProcess accepts the operator. The comparison classes
 * share no state, and each checks operand count and nulls itself. ConvertValueByCulture rewrites
 * the condition's Value array in place, and IsValueMeet parses stored numbers and dates as
 * invariant text, so values must be in invariant form before matching.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.Calendar.Model;
using System.IO;
using System.Runtime.Serialization;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Strategy for one family of operator names; IsValueMeet asks CanProcess first and calls Meet
    /// only for an operator that was accepted.
    /// </summary>
    abstract class MeetComparison
    {
        abstract internal bool CanProcess(string comparison);

        abstract internal bool Meet(string comparison, params object[] operands);
    }

    class EmptyComparison : MeetComparison
    {
        internal override bool CanProcess(string comparison)
        {
            return comparison == "HasNoValue" || comparison == "HasValue";
        }

        /// <summary>
        /// Only the first operand is inspected; with no operands both HasValue and HasNoValue
        /// return false, and any operator other than HasValue is treated as HasNoValue.
        /// </summary>
        internal override bool Meet(string comparison, params object[] operands)
        {
            if (comparison == "HasValue")
                return operands.Length > 0 && operands[0] != null;
            return operands.Length > 0 && operands[0] == null;
        }
    }

    class ComparableComparison : MeetComparison
    {
        static string[] comparisons = new string[] { "Equal", "NotEqual", "GreaterThan", "GreaterThanEqual", "LessThan", "LessThanEqual" };

        internal override bool CanProcess(string comparison)
        {
            return comparisons.Contains(comparison);
        }

        internal override bool Meet(string comparison, params object[] operands)
        {
            if (operands.Length != 2)
                return false;
            // A missing field value counts as not equal to any given value. Without this check,
            // the IComparable test below would reject the null and return false for every
            // operator.
            if (comparison == "NotEqual" && operands[0] == null && operands[1] != null)
                return true;
            // Null and non-comparable operands fail every other operator; CompareTo also needs
            // both operands to be of compatible types, which IsValueMeet arranges per DataType.
            if (!(operands[0] is IComparable) || !(operands[1] is IComparable))
                return false;
            return CompareTo(comparison, operands[0] as IComparable, operands[1] as IComparable);
        }

        private bool CompareTo(string oprtor, IComparable value1, IComparable value2)
        {
            switch (oprtor)
            {
                case "Equal":
                    return value1.CompareTo(value2) == 0;
                case "NotEqual":
                    return value1.CompareTo(value2) != 0;
                case "GreaterThan":
                    return value1.CompareTo(value2) > 0;
                case "GreaterThanEqual":
                    return value1.CompareTo(value2) > -1;
                case "LessThan":
                    return value1.CompareTo(value2) < 0;
                case "LessThanEqual":
                    return value1.CompareTo(value2) < 1;
                default:
                    throw new ArgumentException();
            }
        }
    }

    class TextSpecialComparison : MeetComparison
    {
        internal override bool CanProcess(string comparison)
        {
            return comparison == "BeginsWith" || comparison == "Contains";
        }

        internal override bool Meet(string comparison, params object[] operands)
        {
            if (operands.Length != 2)
                return false;
            if (operands[0] == null || operands[1] == null)
                return false;
            // Both operands are compared through ToString; StartsWith(string) is a
            // culture-sensitive, case-sensitive match, while Contains is an ordinal,
            // case-sensitive match.
            if (comparison == "BeginsWith")
                return operands[0].ToString().StartsWith(operands[1].ToString());
            else
                return operands[0].ToString().Contains(operands[1].ToString());
        }
    }

    public static class FilterConditionExtension
    {
        /// <summary>
        /// No operator name is accepted by more than one entry, so the order does not change
        /// results; an operator no entry accepts makes IsValueMeet return false.
        /// </summary>
        static MeetComparison[] Comparisons = new MeetComparison[]{
            new EmptyComparison(),
            new TextSpecialComparison(),
            new ComparableComparison()
        };

        /// <summary>
        /// Deep copy by a round trip through DataContractSerializer, so the copy gets its own Value
        /// array and ConvertValueByCulture can rewrite it without touching the source.
        /// </summary>
        internal static FilterCondition Clone(this FilterCondition condition)
        {
            var stream = new MemoryStream();
            var serializer = new DataContractSerializer(typeof(FilterCondition));
            serializer.WriteObject(stream, condition);
            stream.Position = 0;
            return serializer.ReadObject(stream) as FilterCondition;
        }

        public static bool IsValueMeet(this FilterCondition condition, object value)
        {
            if (condition == null)
                return false;

            List<object> opers = new List<object>();
            // The emptiness operators take the raw value alone and ignore DataType and Value.
            if (condition.Operator == "HasValue" || condition.Operator == "HasNoValue")
                opers.Add(value);
            else
            {
                string type = condition.DataType;
                string srcValue = condition.Value[0];
                IComparable operand1 = null;
                IComparable operand2 = null;
                if (type == "Counter")
                {
                    // The unbox to int? needs value to be null or a boxed int; a null value leaves
                    // operand1 null, which Meet turns into false except for NotEqual.
                    operand1 = (IComparable)(int?)value;
                    operand2 = (IComparable)int.Parse(srcValue);
                }
                else if (type == "Number")
                {
                    operand1 = (IComparable)(double?)value;
                    // Stored numbers are parsed as invariant text, so "2.5" gives 2.5; they must
                    // be in the form ToInvariantValue produces.
                    operand2 = (IComparable)double.Parse(srcValue, CultureInfo.InvariantCulture);
                }
                else if (type == "Text" || type == "Choice")
                {
                    operand1 = value == null ? null : value.ToString();
                    operand2 = srcValue;
                }
                else if (type == "Boolean")
                {
                    operand1 = (IComparable)(bool?)value;
                    // Stored text "1" means true and any other text means false.
                    operand2 = (IComparable)(srcValue == "1");
                }
                else if (type == "DateTime")
                {
                    operand1 = (IComparable)(DateTime?)value;
                    operand2 = (IComparable)DateTime.Parse(srcValue, CultureInfo.InvariantCulture);
                }

                // For a DataType not listed above both operands stay null, so every comparison
                // operator returns false.
                opers.Add(operand1);
                opers.Add(operand2);
            }

            foreach (MeetComparison comparison in Comparisons)
            {
                if (comparison.CanProcess(condition.Operator))
                    return comparison.Meet(condition.Operator, opers.ToArray());
            }
            return false;
        }

        //以下ToCulturedValue，ToInvariantValue这两个方法只能用于
        //由用户填入的项目，预定义项目如counter，enddate从event data 直接提取无需这两个方法对value进行处理
        //对DateTime及number进行地域转换
        //date类型：field中保存的是地域时间，必须转为UTC时间以便比较
        //因为转换时filed中会保存值已经被改为UTC，所以得到配置文件的时候要转回地域时间
        public static void ToInvariantValue(this FilterCondition condition, SPRegionalSettings regionalSetting)
        {
            ConvertValueByCulture(condition, regionalSetting, true);
        }

        public static void ToCulturedValue(this FilterCondition condition, SPRegionalSettings regionalSetting)
        {
            ConvertValueByCulture(condition, regionalSetting, false);
        }

        /// <summary>
        /// Rewrites condition.Value in place, and only DateTime, Number and Currency entries
        /// change. With a locale whose decimal separator is a comma, toInvariant parses "1,5" as
        /// 1.5 and stores "1.5", and the reverse direction turns it back. DateTime entries are also
        /// shifted between the site time zone and UTC, then written with the target culture's
        /// default date-time format.
        /// </summary>
        static void ConvertValueByCulture(FilterCondition condition, SPRegionalSettings regionalSetting, bool toInvariant)
        {
            string type = condition.DataType;
            string[] values = condition.Value;
            CultureInfo regionlinfo = CultureInfo.GetCultureInfo((int)regionalSetting.LocaleId);
            CultureInfo sourceInfo = toInvariant ? regionlinfo : CultureInfo.InvariantCulture;
            CultureInfo targetInfo = toInvariant ? CultureInfo.InvariantCulture : regionlinfo;
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];
                if (type == "DateTime")
                {
                    var timeZone = regionalSetting.TimeZone;
                    var localTime = DateTime.Parse(value, sourceInfo);
                    var convertedTime = toInvariant ? timeZone.LocalTimeToUTC(localTime) : timeZone.UTCToLocalTime(localTime);
                    values[i] = convertedTime.ToString(targetInfo);
                }
                else if (type == "Number" || type == "Currency")
                {
                    var number = double.Parse(value, sourceInfo);
                    values[i] = number.ToString(targetInfo);
                }
            }
        }
    }
}
