using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Globalization;

namespace ElriFen.Calendar.DataAccess
{
    static class SafeFieldAccessor
    {
        /// <summary>
        /// Parses "True" or "False" first. Any other non-empty value except "0", such as "1" or
        /// "yes", is true, and null or an empty value is false.
        /// </summary>
        internal static bool GetBoolFieldValue(SPItem item, string fieldName)
        {
            bool? returnvalue = null;
            string strvalue = GetStringFieldValue(item, fieldName);

            try
            {
                returnvalue = bool.Parse(strvalue);
            }
            catch (InvalidOperationException) { }
            catch (ArgumentException) { }
            catch (FormatException) { }

            if (returnvalue == null)
            {
                if (string.IsNullOrEmpty(strvalue)) returnvalue = false;
                else
                    if (strvalue == "0") returnvalue = false;
                    else returnvalue = true;
            }
            return (bool)returnvalue;
        }

        /// <summary>
        /// Returns DateTime.MinValue when conversion fails, but a malformed string passed to the
        /// SPUtility parse is not caught here.
        /// </summary>
        internal static DateTime GetDateTimeFieldValue(SPItem item, string fieldName)
        {
            DateTime returnvalue = DateTime.MinValue;
            try
            {
                //For CustomException
                string s = item[fieldName] as string;
                if (s != null)
                {
                    // A value such as "n;#date" keeps only the text after the first ";#", which is
                    // then parsed as an XML-format date.
                    int pos = CultureInfo.InvariantCulture.CompareInfo.IndexOf(s, ";#", CompareOptions.Ordinal);
                    if (-1 < pos) s = s.Substring(pos + 2);

                    return SPUtility.CreateSystemDateTimeFromXmlDataDateTimeFormat(s);
                }
                returnvalue = Convert.ToDateTime(item[fieldName], CultureInfo.InvariantCulture);
            }
            catch (InvalidOperationException) { }
            catch (ArgumentException) { }
            catch (InvalidCastException) { }
            return returnvalue;
        }

		/// <summary>
		/// A null or empty fieldName gives an empty string. Items that are not list items, or have
		/// no matching field, fall back to the raw string value.
		/// </summary>
		internal static string GetFieldValueAsText(SPItem item, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName)) return string.Empty;
            // if in list, everything works well using standard GetFieldValueAsText
			if (item is SPListItem)
			{
			    SPListItem listItem = (SPListItem)item;
				SPField field = listItem.Fields.GetFieldByInternalName(fieldName);

				// We will lose one hour if time zone of site and local machine is different. We need customize this part
				// Here is an example to show the issue, if site time zone is : (GMT-08:00) Pacific Time (US and Canada)
				// and local machine time zone is UTC+08:00 Beijing
				// For calculated date fields we call SPUtility.FormatDate directly instead of field.GetFieldValueAsText
				// item["Event date"] will return  {"8/19/2009 9:00:00 PM"}, which is time of SP site
				// SPUtility.FormatDate(Convert.ToDateTime(item["Event date"]) is time of machine
				// SPUtility.FormatDate(Convert.ToDateTime(item["Event date"]).ToUniversalTime()) is time of UTC
                if (field is SPFieldCalculated)
                {
                     SPFieldCalculated calculatedField = (SPFieldCalculated)field;
                    if (calculatedField.OutputType == SPFieldType.DateTime)
                    {
                        SPDateFormat dateFormat;
                        // DateTime display maps to DateTime and any other format to DateOnly,
                        // as the calculated field's setting says.
                        if ((calculatedField).DateFormat == SPDateTimeFieldFormatType.DateTime)
                            dateFormat = SPDateFormat.DateTime;
                        else
                            dateFormat = SPDateFormat.DateOnly;
                        // Needs SPContext.Current, so this branch fails outside a web request.
                        return SPUtility.FormatDate(SPContext.Current.Web, GetDateTimeFieldValue(listItem, fieldName), dateFormat);
                    }
                }
				if (field != null ) return field.GetFieldValueAsText(listItem[fieldName]);
			}
            
            return GetStringFieldValue(item, fieldName);
        }

        internal static int GetIntegerFieldValue(SPItem item, string fieldName)
        {
            // Not guarded: a null value gives 0, and non-numeric text throws FormatException to
            // the caller.
            return Convert.ToInt32(item[fieldName], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns an empty string for a missing field name or a lookup failure, and never returns
        /// null when Convert.ToString gives a non-null result.
        /// </summary>
        internal static string GetStringFieldValue(SPItem item, string fieldName)
        {
            string result = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(fieldName))
                {
                    result = Convert.ToString(item[fieldName], CultureInfo.InvariantCulture);
                }
            }
            catch (InvalidOperationException) { }
            catch (ArgumentException) { }
            catch (NullReferenceException) { }
            return result;
        }
    }
}
