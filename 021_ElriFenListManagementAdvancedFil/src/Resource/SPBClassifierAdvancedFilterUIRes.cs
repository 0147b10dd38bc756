/*
 * Supplies the localized texts for the filter panel and its settings page: buttons, match rules,
 * operators, column headers, date picker month and weekday names, and the license message. Each
 * property looks up its key in the SPBClassifierAdvancedFilterUI resource file through GetText,
 * using the UI culture current at the time of the read. GetResources gathers every property into
 * one dictionary keyed by the property name, for callers that need the whole set at once.
 */
using System.Resources;
using System.Collections.Generic;
using System.Xml.XPath;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Globalization;

namespace ElriFen.ListManagement.AdvancedFilter.Resource
{
    public class SPBClassifierAdvancedFilterUIRes
    {

        /// <summary>
        /// Format for the $Resources:key reference that SPUtility.GetLocalizedString expects.
        /// </summary>
        static readonly string ResourceFormat = "$Resources:{0}";
        /// <summary>
        /// Resource file name passed with every lookup; all the texts here come from this one file.
        /// </summary>
        static string fileName = "SPBClassifierAdvancedFilterUI";

        /// <summary>
        /// Locale id of the current UI culture, taken again on each read so the texts follow the
        /// caller's culture.
        /// </summary>
        static uint cid
        {
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }

        /// <summary>
        /// Builds $Resources:key from the key and resolves it through SPUtility.GetLocalizedString
        /// for the given locale. Nothing is cached, so each property read is a fresh lookup.
        /// </summary>
        static string GetText(string resourceKey, uint cid)
        {
            string resKey = string.Format(ResourceFormat, resourceKey);
            return SPUtility.GetLocalizedString(resKey, fileName, cid);
        }

        /// <summary>
        /// Each property passes a string literal equal to its own name as the key, so a renamed
        /// property still reads the old key unless the literal is changed too.
        /// </summary>
        public static string AdvancedFilterText
        {
            get
            {

            return GetText("AdvancedFilterText",cid);

            }
        }
        public static string CancelButton
        {
            get
            {

            return GetText("CancelButton",cid);

            }
        }
        public static string CloseButtonTitle
        {
            get
            {

            return GetText("CloseButtonTitle",cid);

            }
        }
        public static string ColumnsRequired
        {
            get
            {

            return GetText("ColumnsRequired",cid);

            }
        }
        public static string ConfiguePageTitle
        {
            get
            {

            return GetText("ConfiguePageTitle",cid);

            }
        }
        public static string CriteriaNoteDescription
        {
            get
            {

            return GetText("CriteriaNoteDescription",cid);

            }
        }
        public static string CriteriaSettingDescription
        {
            get
            {

            return GetText("CriteriaSettingDescription",cid);

            }
        }
        public static string CriteriaSettingTitle
        {
            get
            {

            return GetText("CriteriaSettingTitle",cid);

            }
        }
        public static string DisplayNameRequired
        {
            get
            {

            return GetText("DisplayNameRequired",cid);

            }
        }
        public static string Filter
        {
            get
            {

            return GetText("Filter",cid);

            }
        }
        public static string FilterButtonText
        {
            get
            {

            return GetText("FilterButtonText",cid);

            }
        }
        public static string FilterPanelStatusDescription
        {
            get
            {

            return GetText("FilterPanelStatusDescription",cid);

            }
        }
        public static string FilterPanelStatusTitle
        {
            get
            {

            return GetText("FilterPanelStatusTitle",cid);

            }
        }
        public static string HeaderDisplayName
        {
            get
            {

            return GetText("HeaderDisplayName",cid);

            }
        }
        public static string HeaderFiledsTitle
        {
            get
            {

            return GetText("HeaderFiledsTitle",cid);

            }
        }
        public static string HeaderPosition
        {
            get
            {

            return GetText("HeaderPosition",cid);

            }
        }
        public static string MatchRulesAll
        {
            get
            {

            return GetText("MatchRulesAll",cid);

            }
        }
        public static string MatchRulesAny
        {
            get
            {

            return GetText("MatchRulesAny",cid);

            }
        }
        public static string MatchRulesDescription
        {
            get
            {

            return GetText("MatchRulesDescription",cid);

            }
        }
        public static string MatchRulesTitle
        {
            get
            {

            return GetText("MatchRulesTitle",cid);

            }
        }
        public static string MatchText
        {
            get
            {

            return GetText("MatchText",cid);

            }
        }
        public static string NoteText
        {
            get
            {

            return GetText("NoteText",cid);

            }
        }
        /// <summary>
        /// The Op texts label the filter operators. Their keys keep the resource file's spellings,
        /// such as OpNequal and OpGreatThan, which must match exactly.
        /// </summary>
        public static string OpBegins
        {
            get
            {

            return GetText("OpBegins",cid);

            }
        }
        public static string OpBetween
        {
            get
            {

            return GetText("OpBetween",cid);

            }
        }
        public static string OpContains
        {
            get
            {

            return GetText("OpContains",cid);

            }
        }
        public static string OpEquals
        {
            get
            {

            return GetText("OpEquals",cid);

            }
        }
        public static string OperatorTooltip
        {
            get
            {

            return GetText("OperatorTooltip",cid);

            }
        }
        public static string OpLast14Days
        {
            get
            {

            return GetText("OpLast14Days",cid);

            }
        }
        public static string OpLast30Days
        {
            get
            {

            return GetText("OpLast30Days",cid);

            }
        }
        public static string OpLast7Days
        {
            get
            {

            return GetText("OpLast7Days",cid);

            }
        }
        public static string OpLastMonth
        {
            get
            {

            return GetText("OpLastMonth",cid);

            }
        }
        public static string OpLastWeek
        {
            get
            {

            return GetText("OpLastWeek",cid);

            }
        }
        public static string OpLessThan
        {
            get
            {

            return GetText("OpLessThan",cid);

            }
        }
        public static string OpNequal
        {
            get
            {

            return GetText("OpNequal",cid);

            }
        }
        public static string OpThisMonth
        {
            get
            {

            return GetText("OpThisMonth",cid);

            }
        }
        public static string RememberFilterPanelStatus
        {
            get
            {

            return GetText("RememberFilterPanelStatus",cid);

            }
        }
        public static string Reset
        {
            get
            {

            return GetText("Reset",cid);

            }
        }
        public static string RulesText
        {
            get
            {

            return GetText("RulesText",cid);

            }
        }
        public static string SaveButton
        {
            get
            {

            return GetText("SaveButton",cid);

            }
        }
        public static string SettingButtonTitle
        {
            get
            {

            return GetText("SettingButtonTitle",cid);

            }
        }
        public static string OpGreatThan
        {
            get
            {

            return GetText("OpGreatThan",cid);

            }
        }
        public static string OKButton
        {
            get
            {

            return GetText("OKButton",cid);

            }
        }
        public static string SelectTipText
        {
            get
            {

            return GetText("SelectTipText",cid);

            }
        }
        public static string No
        {
            get
            {

            return GetText("No",cid);

            }
        }
        public static string Yes
        {
            get
            {

            return GetText("Yes",cid);

            }
        }
        public static string From
        {
            get
            {

            return GetText("From",cid);

            }
        }
        public static string To
        {
            get
            {

            return GetText("To",cid);

            }
        }
        public static string EmptyOptionText
        {
            get
            {

            return GetText("EmptyOptionText",cid);

            }
        }
        public static string SelectAllText
        {
            get
            {

            return GetText("SelectAllText",cid);

            }
        }
        public static string HasAttachments
        {
            get
            {

            return GetText("HasAttachments",cid);

            }
        }
        public static string HasNotAttachments
        {
            get
            {

            return GetText("HasNotAttachments",cid);

            }
        }
        public static string OpBeforeThan
        {
            get
            {

            return GetText("OpBeforeThan",cid);

            }
        }
        public static string OpCustomDate
        {
            get
            {

            return GetText("OpCustomDate",cid);

            }
        }
        public static string OpCustomDateRange
        {
            get
            {

            return GetText("OpCustomDateRange",cid);

            }
        }
        public static string OpCustomNumber
        {
            get
            {

            return GetText("OpCustomNumber",cid);

            }
        }
        public static string OpCustomNumberRange
        {
            get
            {

            return GetText("OpCustomNumberRange",cid);

            }
        }
        public static string OpLaterThan
        {
            get
            {

            return GetText("OpLaterThan",cid);

            }
        }
        /// <summary>
        /// One key per month and weekday name, each read separately in the current UI culture.
        /// </summary>
        public static string DatePicker_April
        {
            get
            {

            return GetText("DatePicker_April",cid);

            }
        }
        public static string DatePicker_August
        {
            get
            {

            return GetText("DatePicker_August",cid);

            }
        }
        public static string DatePicker_December
        {
            get
            {

            return GetText("DatePicker_December",cid);

            }
        }
        public static string DatePicker_February
        {
            get
            {

            return GetText("DatePicker_February",cid);

            }
        }
        public static string DatePicker_Friday
        {
            get
            {

            return GetText("DatePicker_Friday",cid);

            }
        }
        public static string DatePicker_January
        {
            get
            {

            return GetText("DatePicker_January",cid);

            }
        }
        public static string DatePicker_July
        {
            get
            {

            return GetText("DatePicker_July",cid);

            }
        }
        public static string DatePicker_June
        {
            get
            {

            return GetText("DatePicker_June",cid);

            }
        }
        public static string DatePicker_March
        {
            get
            {

            return GetText("DatePicker_March",cid);

            }
        }
        public static string DatePicker_May
        {
            get
            {

            return GetText("DatePicker_May",cid);

            }
        }
        public static string DatePicker_Monday
        {
            get
            {

            return GetText("DatePicker_Monday",cid);

            }
        }
        public static string DatePicker_November
        {
            get
            {

            return GetText("DatePicker_November",cid);

            }
        }
        public static string DatePicker_October
        {
            get
            {

            return GetText("DatePicker_October",cid);

            }
        }
        public static string DatePicker_Saturday
        {
            get
            {

            return GetText("DatePicker_Saturday",cid);

            }
        }
        public static string DatePicker_September
        {
            get
            {

            return GetText("DatePicker_September",cid);

            }
        }
        public static string DatePicker_Sunday
        {
            get
            {

            return GetText("DatePicker_Sunday",cid);

            }
        }
        public static string DatePicker_Thursday
        {
            get
            {

            return GetText("DatePicker_Thursday",cid);

            }
        }
        public static string DatePicker_Tuesday
        {
            get
            {

            return GetText("DatePicker_Tuesday",cid);

            }
        }
        public static string DatePicker_Wednesday
        {
            get
            {

            return GetText("DatePicker_Wednesday",cid);

            }
        }
        public static string InvalidLicenseMessage
        {
            get
            {

            return GetText("InvalidLicenseMessage",cid);

            }
        }

        /// <summary>
        /// Returns a new dictionary with one entry per property, keyed by the same string the
        /// property looks up. A newly added property appears in the set only if it also gets a line
        /// here, and Dictionary.Add throws on a repeated key.
        /// </summary>
        internal static Dictionary<string, string> GetResources()
        {
            Dictionary<string, string> resources = new Dictionary<string, string>();
            resources.Add("AdvancedFilterText",AdvancedFilterText);
            resources.Add("CancelButton",CancelButton);
            resources.Add("CloseButtonTitle",CloseButtonTitle);
            resources.Add("ColumnsRequired",ColumnsRequired);
            resources.Add("ConfiguePageTitle",ConfiguePageTitle);
            resources.Add("CriteriaNoteDescription",CriteriaNoteDescription);
            resources.Add("CriteriaSettingDescription",CriteriaSettingDescription);
            resources.Add("CriteriaSettingTitle",CriteriaSettingTitle);
            resources.Add("DisplayNameRequired",DisplayNameRequired);
            resources.Add("Filter",Filter);
            resources.Add("FilterButtonText",FilterButtonText);
            resources.Add("FilterPanelStatusDescription",FilterPanelStatusDescription);
            resources.Add("FilterPanelStatusTitle",FilterPanelStatusTitle);
            resources.Add("HeaderDisplayName",HeaderDisplayName);
            resources.Add("HeaderFiledsTitle",HeaderFiledsTitle);
            resources.Add("HeaderPosition",HeaderPosition);
            resources.Add("MatchRulesAll",MatchRulesAll);
            resources.Add("MatchRulesAny",MatchRulesAny);
            resources.Add("MatchRulesDescription",MatchRulesDescription);
            resources.Add("MatchRulesTitle",MatchRulesTitle);
            resources.Add("MatchText",MatchText);
            resources.Add("NoteText",NoteText);
            resources.Add("OpBegins",OpBegins);
            resources.Add("OpBetween",OpBetween);
            resources.Add("OpContains",OpContains);
            resources.Add("OpEquals",OpEquals);
            resources.Add("OperatorTooltip",OperatorTooltip);
            resources.Add("OpLast14Days",OpLast14Days);
            resources.Add("OpLast30Days",OpLast30Days);
            resources.Add("OpLast7Days",OpLast7Days);
            resources.Add("OpLastMonth",OpLastMonth);
            resources.Add("OpLastWeek",OpLastWeek);
            resources.Add("OpLessThan",OpLessThan);
            resources.Add("OpNequal",OpNequal);
            resources.Add("OpThisMonth",OpThisMonth);
            resources.Add("RememberFilterPanelStatus",RememberFilterPanelStatus);
            resources.Add("Reset",Reset);
            resources.Add("RulesText",RulesText);
            resources.Add("SaveButton",SaveButton);
            resources.Add("SettingButtonTitle",SettingButtonTitle);
            resources.Add("OpGreatThan",OpGreatThan);
            resources.Add("OKButton",OKButton);
            resources.Add("SelectTipText",SelectTipText);
            resources.Add("No",No);
            resources.Add("Yes",Yes);
            resources.Add("From",From);
            resources.Add("To",To);
            resources.Add("EmptyOptionText",EmptyOptionText);
            resources.Add("SelectAllText",SelectAllText);
            resources.Add("HasAttachments",HasAttachments);
            resources.Add("HasNotAttachments",HasNotAttachments);
            resources.Add("OpBeforeThan",OpBeforeThan);
            resources.Add("OpCustomDate",OpCustomDate);
            resources.Add("OpCustomDateRange",OpCustomDateRange);
            resources.Add("OpCustomNumber",OpCustomNumber);
            resources.Add("OpCustomNumberRange",OpCustomNumberRange);
            resources.Add("OpLaterThan",OpLaterThan);
            resources.Add("DatePicker_April",DatePicker_April);
            resources.Add("DatePicker_August",DatePicker_August);
            resources.Add("DatePicker_December",DatePicker_December);
            resources.Add("DatePicker_February",DatePicker_February);
            resources.Add("DatePicker_Friday",DatePicker_Friday);
            resources.Add("DatePicker_January",DatePicker_January);
            resources.Add("DatePicker_July",DatePicker_July);
            resources.Add("DatePicker_June",DatePicker_June);
            resources.Add("DatePicker_March",DatePicker_March);
            resources.Add("DatePicker_May",DatePicker_May);
            resources.Add("DatePicker_Monday",DatePicker_Monday);
            resources.Add("DatePicker_November",DatePicker_November);
            resources.Add("DatePicker_October",DatePicker_October);
            resources.Add("DatePicker_Saturday",DatePicker_Saturday);
            resources.Add("DatePicker_September",DatePicker_September);
            resources.Add("DatePicker_Sunday",DatePicker_Sunday);
            resources.Add("DatePicker_Thursday",DatePicker_Thursday);
            resources.Add("DatePicker_Tuesday",DatePicker_Tuesday);
            resources.Add("DatePicker_Wednesday",DatePicker_Wednesday);
            resources.Add("InvalidLicenseMessage",InvalidLicenseMessage);
            return resources;
        }
    }
}
