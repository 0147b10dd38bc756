/*
 * Evaluates a one-parameter function that turns a value into a DateTime. The parameter may be
 * DateTime, Text, Lookup or MultiChoice. Calculate passes DateTime values through unchanged and
 * reduces the other kinds to a single string, which ConvertToDateTime parses with the item's web
 * regional settings when there is a web. Any parse failure surfaces as TypeConvertException on
 * this node.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;

namespace ElriFen.SharePoint.ExpressionParser.Function
{
    public class ToDateTimeFunction : FunctionNode
    {
        public override Microsoft.SharePoint.SPFieldType CalculateType(SPList list)
        {
            CheckNode();

            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                // CalculateType ignores its list argument and asks the parameter expression for
                // its own type.
                SPFieldType parameter1Type = exp.CalculateType();

                if (parameter1Type == SPFieldType.DateTime || parameter1Type == SPFieldType.Text
                    || parameter1Type == SPFieldType.Lookup || parameter1Type == SPFieldType.MultiChoice)
                {
                    return SPFieldType.DateTime;
                }
                else
                {
                    throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        public override object Calculate(SPListItem item)
        {
            CheckNode();
            if (Parameters.Count == 1)
            {
                Expression exp = Parameters[0];
                SPFieldType paraType = exp.CalculateType();

                // Without an item, web stays null and ConvertToDateTime parses with the current
                // thread culture.
                SPWeb web = null;
                if (item != null)
                {
                    web = item.Web;
                }

                switch(paraType)   
                {
                    case SPFieldType.DateTime:
                        // The value is returned as the expression produced it, with no conversion
                        // or check of the object itself.
                        return exp.Calculate(item);
                        
                    case SPFieldType.Text:
                        string text = Convert.ToString(exp.Calculate(item));
                        try
                        {
                            return ConvertToDateTime(web, text);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }

                    case SPFieldType.MultiChoice:
                        // A multi-choice value is reduced to one string by
                        // FieldUtility.GetSingleTextValue before parsing; how several choices are
                        // combined is decided there.
                        string multiChoiceText = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.MultiChoice, exp.Calculate(item));
                        try
                        {
                            return ConvertToDateTime(web, multiChoiceText);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }

                    case SPFieldType.Lookup:
                        string lookupText = FieldUtility.GetSingleTextValue(item.Web, SPFieldType.Lookup, exp.Calculate(item));
                        try
                        {
                            return ConvertToDateTime(web, lookupText);
                        }
                        catch
                        {
                            throw new TypeConvertException(this);
                        }
                        
                    // CalculateType rejects these other types as well, so both methods give
                    // ParameterTypeNotMatchException for them.
                    default:
                        throw new ParameterTypeNotMatchException(this);
                }
            }
            else
            {
                throw new ParameterCountException(this);
            }
        }

        private DateTime CovertToDateTimeForWeb(SPWeb web, string value)
        {
            if (web != null)
            {
                int localeId = Convert.ToInt32(web.RegionalSettings.LocaleId);
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.GetCultureInfo(localeId);
                System.Globalization.DateTimeFormatInfo format = ci.DateTimeFormat;
                return Convert.ToDateTime(value, format);
            }
            else
            {
                return Convert.ToDateTime(value);
            }
        }

        private DateTime ConvertToDateTime(SPWeb web, string value)
        {
            // MinValue is only a starting value; both branches overwrite it or throw.
            DateTime dtReturn = DateTime.MinValue;
            if (web != null)
            {
                // The web's LocaleId and CalendarType choose the culture and the calendar;
                // CultureUtility.ParseDateTimeCultureFirst does the parsing.
                int localeId = Convert.ToInt32(web.RegionalSettings.LocaleId);
                SPCalendarType calendarType = (SPCalendarType)web.RegionalSettings.CalendarType;
                CultureUtility cultureUtility = new CultureUtility(calendarType, localeId);
                dtReturn = cultureUtility.ParseDateTimeCultureFirst(value);
            }
            else
            {
                // Convert.ToDateTime uses the current thread culture; a null string yields
                // DateTime.MinValue and an empty string throws FormatException.
                dtReturn = Convert.ToDateTime(value);
            }
            return dtReturn;
        }
    }
}
