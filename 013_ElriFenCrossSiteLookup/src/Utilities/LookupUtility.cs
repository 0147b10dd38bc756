using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.SharePoint;
using ElriFen.CrossSiteLookup.Service;

namespace ElriFen.CrossSiteLookup.Utilities
{
    /// <summary>
    /// The lookup columns' shared work: the webs, lists, views and columns a user may pick, the filters on the
    /// source list, and the text forms in which settings and values travel (settings kept in the field schema,
    /// choices sent to the pickers and the handlers' replies). Selected values travel in SharePoint's lookup
    /// form "1;#First;#2;#Second" (a ";" inside a text doubled).
    /// Lists of strings are joined by a separator character; a separator or a backslash inside a string is
    /// escaped with a backslash.
    /// </summary>
    public static class LookupUtility
    {
        const char Escape = '\\';
        const char PropertySeparator = ';';
        const char PartSeparator = '|';
        const string LookupSeparator = ";#";
        const string ChoiceSeparator = "|";

        #region Field settings

        public static string FieldPropertyEncode(IEnumerable<string> values, char separator)
        {
            var builder = new StringBuilder();
            bool first = true;
            foreach (string value in values)
            {
                if (!first)
                    builder.Append(separator);
                first = false;
                foreach (char c in value ?? string.Empty)
                {
                    if (c == separator || c == Escape)
                        builder.Append(Escape);
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>The strings joined by FieldPropertyEncode; empty ones are dropped when removeEmpty is set.</summary>
        public static List<string> FieldPropertyDecode(string encoded, char separator, bool removeEmpty)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(encoded))
                return result;
            var current = new StringBuilder();
            for (int i = 0; i < encoded.Length; i++)
            {
                char c = encoded[i];
                if (c == Escape && i + 1 < encoded.Length)
                {
                    current.Append(encoded[++i]);
                }
                else if (c == separator)
                {
                    Add(result, current.ToString(), removeEmpty);
                    current.Length = 0;
                }
                else
                {
                    current.Append(c);
                }
            }
            Add(result, current.ToString(), removeEmpty);
            return result;
        }

        static void Add(List<string> result, string value, bool removeEmpty)
        {
            if (!removeEmpty || value.Length > 0)
                result.Add(value);
        }

        /// <summary>The additional columns as "internal name|title|order" parts, one per column.</summary>
        public static string FieldPropertyEncode(List<SPFieldAdditionalInfo> fields)
        {
            return FieldPropertyEncode(fields.Select(f => FieldPropertyEncode(
                new[] { f.InternalName, f.Title, f.Order.ToString(CultureInfo.InvariantCulture) }, PartSeparator)), PropertySeparator);
        }

        public static List<SPFieldAdditionalInfo> FieldPropertyDecodeSPFieldAdditionalInfo(string encoded)
        {
            var result = new List<SPFieldAdditionalInfo>();
            foreach (string entry in FieldPropertyDecode(encoded, PropertySeparator, true))
            {
                List<string> parts = FieldPropertyDecode(entry, PartSeparator, false);
                int order = 0;
                if (parts.Count > 2)
                    int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out order);
                result.Add(new SPFieldAdditionalInfo(parts[0], parts.Count > 1 ? parts[1] : string.Empty, order));
            }
            return result;
        }

        /// <summary>Keys and values in turn: "key;value;key;value".</summary>
        public static string FieldPropertyDictionaryEncode(Dictionary<string, string> properties)
        {
            return FieldPropertyEncode(properties.SelectMany(p => new[] { p.Key, p.Value }), PropertySeparator);
        }

        /// <summary>An empty dictionary for an empty text; a later key overwrites an earlier one.</summary>
        public static Dictionary<string, string> FieldPropertyDictionaryDecode(string encoded)
        {
            var result = new Dictionary<string, string>();
            List<string> parts = FieldPropertyDecode(encoded, PropertySeparator, false);
            for (int i = 0; i + 1 < parts.Count; i += 2)
                result[parts[i]] = parts[i + 1];
            return result;
        }

        #endregion

        #region Values

        /// <summary>
        /// The choices of a picker as SharePoint's lookup drop-downs carry them: text and item id in turn,
        /// "First|1|Second|2" (a "|" inside a text doubled).
        /// </summary>
        public static string LookupValueEncode(List<LookupValue> values)
        {
            if (values == null)
                return string.Empty;
            return string.Join(ChoiceSeparator, values.Select(v => EscapeChoiceText(v.Name) + ChoiceSeparator + v.ID));
        }

        /// <summary>The texts alone, without the item ids: "First|Second".</summary>
        public static string MultiLookupValueEncode(List<LookupValue> values)
        {
            if (values == null)
                return string.Empty;
            return string.Join(ChoiceSeparator, values.Select(v => EscapeChoiceText(v.Name)));
        }

        static string EscapeChoiceText(string text)
        {
            return (text ?? string.Empty).Replace(ChoiceSeparator, ChoiceSeparator + ChoiceSeparator);
        }

        /// <summary>The values of a multi-value picker ("1;#First;#2;#Second"); empty for an empty text.</summary>
        public static SPFieldLookupValueCollection SPFieldLookupValueDecode(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return new SPFieldLookupValueCollection();
            return new SPFieldLookupValueCollection(value);
        }

        /// <summary>The values as the picker holds them, each with the text the column shows for it.</summary>
        public static string SPFieldLookupValueEncode(this SPField field, SPFieldLookupValueCollection values)
        {
            if (values == null)
                return string.Empty;
            return string.Join(LookupSeparator, values.Select(v => v.LookupId.ToString(CultureInfo.InvariantCulture)
                + LookupSeparator + EscapeLookupText(field.GetFieldValueAsText(new SPFieldLookupValue(v.LookupId, v.LookupValue)))));
        }

        static string EscapeLookupText(string text)
        {
            return (text ?? string.Empty).Replace(";", ";;");
        }

        #endregion

        #region Filters

        /// <summary>
        /// The CAML condition (without Where) that keeps the items whose columns hold one of the wanted values:
        /// the values of one column are joined by Or, the columns by And. Columns the list does not have are
        /// left out; an empty wanted value matches an empty column. Empty when nothing is to be filtered.
        /// </summary>
        public static string FilterCondition(SPList list, Dictionary<string, HashSet<string>> filterValues)
        {
            var conditions = new List<XElement>();
            if (filterValues != null)
            {
                foreach (KeyValuePair<string, HashSet<string>> filter in filterValues)
                {
                    if (!list.Fields.ContainsField(filter.Key))
                        continue;
                    SPField field = list.Fields.GetFieldByInternalName(filter.Key);
                    var alternatives = filter.Value.Select(v => ValueCondition(field, v)).ToList();
                    if (alternatives.Count > 0)
                        conditions.Add(Join("Or", alternatives));
                }
            }
            return conditions.Count == 0 ? string.Empty : Join("And", conditions).ToString(SaveOptions.DisableFormatting);
        }

        static XElement ValueCondition(SPField field, string value)
        {
            var fieldRef = new XElement("FieldRef", new XAttribute("Name", field.InternalName));
            if (string.IsNullOrEmpty(value))
                return new XElement("IsNull", fieldRef);
            return new XElement("Eq", fieldRef, new XElement("Value", new XAttribute("Type", ValueType(field)), value));
        }

        static string ValueType(SPField field)
        {
            if (field is SPFieldLookup)
                return "Lookup";
            switch (field.Type)
            {
                case SPFieldType.Choice: case SPFieldType.Number: case SPFieldType.Integer: case SPFieldType.Counter:
                case SPFieldType.Boolean: case SPFieldType.DateTime: case SPFieldType.User: case SPFieldType.Note:
                    return field.Type.ToString();
                default:
                    return "Text";
            }
        }

        /// <summary>Two or more conditions nested two by two, as CAML wants them; a single one alone.</summary>
        static XElement Join(string name, List<XElement> conditions)
        {
            XElement result = conditions[0];
            for (int i = 1; i < conditions.Count; i++)
                result = new XElement(name, result, conditions[i]);
            return result;
        }

        /// <summary>
        /// The view's query with the condition added to its Where (by And); its OrderBy is kept only when the
        /// view's sorting is used.
        /// </summary>
        public static SPQuery ExtensionViewFilter(SPView view, string filterCondition, bool useViewSort)
        {
            XElement query = XElement.Parse("<Query>" + (view.Query ?? string.Empty) + "</Query>");
            XElement where = query.Element("Where");
            var conditions = new List<XElement>();
            if (where != null && where.HasElements)
                conditions.Add(where.Elements().First());
            if (!string.IsNullOrEmpty(filterCondition))
                conditions.Add(XElement.Parse(filterCondition));

            var text = new StringBuilder();
            if (conditions.Count > 0)
                text.Append(new XElement("Where", Join("And", conditions)).ToString(SaveOptions.DisableFormatting));
            XElement orderBy = query.Element("OrderBy");
            if (useViewSort && orderBy != null)
                text.Append(orderBy.ToString(SaveOptions.DisableFormatting));
            return new SPQuery { Query = text.ToString() };
        }

        #endregion

        #region What a user may pick

        /// <summary>The webs of the site collection that the user can open: (title, id).</summary>
        public static List<Pair> GetWebsUserCanAccess(SPSite site, SPUser user)
        {
            var result = new List<Pair>();
            foreach (SPWeb web in site.AllWebs)
            {
                using (web)
                {
                    if (web.DoesUserHavePermissions(user, SPBasePermissions.Open))
                        result.Add(new Pair(web.Title + " (" + web.ServerRelativeUrl + ")", web.ID.ToString()));
                }
            }
            return result;
        }

        /// <summary>The visible lists of the web whose items the user can read: (title, id), by title.</summary>
        public static List<Pair> GetListsUserCanRead(Guid webId, SPUser user)
        {
            var result = new List<Pair>();
            using (SPWeb web = SPContext.Current.Site.OpenWeb(webId))
            {
                foreach (SPList list in web.Lists)
                {
                    if (!list.Hidden && list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems))
                        result.Add(new Pair(list.Title, list.ID.ToString()));
                }
            }
            result.Sort((a, b) => string.Compare((string)a.First, (string)b.First, StringComparison.CurrentCultureIgnoreCase));
            return result;
        }

        public static bool DoesUserCanAccessList(Guid webId, Guid listId, SPUser user)
        {
            using (SPWeb web = SPContext.Current.Site.OpenWeb(webId))
            {
                SPList list = web.Lists.Cast<SPList>().FirstOrDefault(l => l.ID == listId);
                return list != null && list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
            }
        }

        /// <summary>The list's public views that can filter the choices: (id, title).</summary>
        public static List<Pair> GetViewsCanBeFilter(Guid webId, Guid listId)
        {
            var result = new List<Pair>();
            using (SPWeb web = SPContext.Current.Site.OpenWeb(webId))
            {
                SPList list = web.Lists[listId];
                foreach (SPView view in list.Views)
                {
                    if (!view.Hidden && !view.PersonalView && !string.IsNullOrEmpty(view.Title))
                        result.Add(new Pair(view.ID.ToString(), view.Title));
                }
            }
            return result;
        }

        /// <summary>The visible columns of the list whose values a lookup can show (texts, numbers, dates, ids, calculated values).</summary>
        public static List<SPField> GetFieldsCanBeLookup(Guid webId, Guid listId)
        {
            var result = new List<SPField>();
            using (SPWeb web = SPContext.Current.Site.OpenWeb(webId))
            {
                SPList list = web.Lists[listId];
                foreach (SPField field in list.Fields)
                {
                    if (CanBeLookup(field))
                        result.Add(field);
                }
            }
            return result;
        }

        static bool CanBeLookup(SPField field)
        {
            if (field.InternalName == "ID")
                return true;
            if (field.Hidden)
                return false;
            switch (field.Type)
            {
                case SPFieldType.Text: case SPFieldType.Number: case SPFieldType.Currency: case SPFieldType.DateTime:
                case SPFieldType.Calculated: case SPFieldType.Counter: case SPFieldType.Integer:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
