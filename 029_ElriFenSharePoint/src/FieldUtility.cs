namespace ElriFen.SharePoint
{
	using ElriFen.SharePoint.Security;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Microsoft.SharePoint;
	using Microsoft.SharePoint.Administration;
	using Microsoft.SharePoint.Utilities;
	using Microsoft.SharePoint.Workflow;
	using ElriFen.Common;
	using ElriFen.Common.Text;

	/// <summary>
	/// Provide quite a few SharePoint Field related utilities,
	/// such as display value, plan value, related value, field properties, 
	/// field settings from list setting page etc.
	/// </summary>
	public static partial class FieldUtility
	{
		public static QuotationParser QuotationParser = new QuotationParser('\"', '\\');
        public static SentenceParser SentenceParser = new SentenceParser(new char[] { '\"' }, '\\', new char[] { '[', ']' });

		// The seperator used for spec2007 related content query
		private static readonly char RelatedSeperator = '.';

		/// <summary>
		/// The field whose title, as shown in the current language, is the given title; null when none is.
		/// </summary>
		public static SPField GetFieldByCurrentCultureTitle(SPFieldCollection fields, string title)
		{
			foreach (SPField field in fields)
			{
				if (string.Equals(field.Title, title, StringComparison.CurrentCulture))
				{
					return field;
				}
			}
			return null;
		}

		#region Plain Value
		/// <summary>
		/// Parses multiple values from a value which only has single value,
		/// it is useful for parsing User field and Lookup field.
		/// </summary>
		/// <param name="web">Parent web</param>
		/// <param name="fieldType">Field type</param>
		/// <param name="fieldValue">Single field value</param>
		/// <returns></returns>
		public static List<string> GetMultiTextValues(SPWeb web, SPFieldType fieldType, object fieldValue)
		{
			List<string> multiTextValues = new List<string>();
			if (fieldType == SPFieldType.User)
			{
				// Each entry contributes its lookup text; an empty value gives an empty list.
				SPFieldUserValueCollection users = new SPFieldUserValueCollection(web, Convert.ToString(fieldValue));
				foreach (SPFieldUserValue user in users)
				{
					multiTextValues.Add(user.LookupValue);
				}
			}
			else if (fieldType == SPFieldType.Lookup)
			{
				SPFieldLookupValueCollection lookups = new SPFieldLookupValueCollection(Convert.ToString(fieldValue));
				foreach (SPFieldLookupValue lookup in lookups)
				{
					multiTextValues.Add(lookup.LookupValue);
				}
			}
			else if (fieldType == SPFieldType.MultiChoice)
			{
				SPFieldMultiChoiceValue multichoice = new SPFieldMultiChoiceValue(Convert.ToString(fieldValue));
				for (int i = 0; i < multichoice.Count; i++)
				{
					multiTextValues.Add(multichoice[i]);
				}
			}
			else if (fieldType == SPFieldType.URL)
			{
				SPFieldUrlValue url = new SPFieldUrlValue(Convert.ToString(fieldValue));
				// URL values are lowercased, so comparisons on this text are case-insensitive.
				multiTextValues.Add((url.Url ?? string.Empty).ToLower());
			}
			else
			{
				multiTextValues.Add(Convert.ToString(fieldValue));
			}

			return multiTextValues;
		}

		/// <summary>
		/// Gets the display value from a field value. This method ignores the multiple values
		/// </summary>
		/// <param name="web">Parent web of the field's list</param>
		/// <param name="fieldType">Field type</param>
		/// <param name="fieldValue">Single field value</param>
		/// <returns></returns>
		public static string GetSingleTextValue(SPWeb web, SPFieldType fieldType, object fieldValue)
		{
			if (fieldType == SPFieldType.User)
			{
				SPFieldUserValueCollection users = new SPFieldUserValueCollection(web, Convert.ToString(fieldValue));
				if (users.Count > 0)
				{
					// Prefers the resolved user's name and falls back to the stored lookup text
					// when the user cannot be resolved.
					if (users[0].User != null)
					{
						return users[0].User.Name;
					}
					else
					{
						return users[0].LookupValue;
					}
				}
				else
				{
					return string.Empty;
				}
			}
			else if (fieldType == SPFieldType.Lookup)
			{
				SPFieldLookupValueCollection lookups = new SPFieldLookupValueCollection(Convert.ToString(fieldValue));
				if (lookups.Count > 0)
				{
					return lookups[0].LookupValue;
				}
				else
				{
					return string.Empty;
				}
			}
			else if (fieldType == SPFieldType.MultiChoice)
			{
				SPFieldMultiChoiceValue multichoice = new SPFieldMultiChoiceValue(Convert.ToString(fieldValue));
				if (multichoice.Count > 0)
				{
					return multichoice[0];
				}
				else
				{
					return string.Empty;
				}
			}
			else if (fieldType == SPFieldType.URL)
			{
				SPFieldUrlValue url = new SPFieldUrlValue(Convert.ToString(fieldValue));
				return (url.Url ?? string.Empty).ToLower();
			}

			return Convert.ToString(fieldValue);
		}
		#endregion
		#region Display Value
		/// <summary>
		/// Gets the display value from a field's display value
		/// </summary>
		/// <param name="web">Parent web</param>
		/// <param name="field">Column field</param>
		/// <param name="fieldValue">Field value looking for a display value</param>
		/// <returns>The display value which can be sent to output stream.</returns>
		public static string GetDisplayValue(SPWeb web, SPField field, object fieldValue)
		{
			if (field is SPFieldUser)
			{
				SPFieldUserValueCollection users = new SPFieldUserValueCollection(web, Convert.ToString(fieldValue));
				var returnStr = new StringBuilder();

				foreach (SPFieldUserValue user in users)
				{
					if (returnStr.Length > 0)
					{
						returnStr.Append(";&nbsp;");
					}

					// The display name is HTML-encoded. The web URL and id are inserted as they
					// are.
					returnStr.AppendFormat("<a href='{0}/_layouts/userdisp.aspx?ID={1}'>{2}</a>", web.Url, user.LookupId, SPHttpUtility.HtmlEncode(user.LookupValue));
				}
				return returnStr.ToString();
			}
			else if (field is SPFieldDateTime)
			{
				SPFieldDateTime dateField = field as SPFieldDateTime;

				// because all users' date fields display data in all timezone of the user
				// When converting to string, the timestamp is changed
				// So here convert the timestamp to UTC.
				if (fieldValue != null)
				{
					// The value is treated as web-local time and converted to UTC before
					// FormatDate.
					var utc = web.RegionalSettings.TimeZone.LocalTimeToUTC((DateTime)fieldValue);

					if (dateField.DisplayFormat == SPDateTimeFieldFormatType.DateOnly)
					{
						// Just display date value without time
						return SPUtility.FormatDate(web, utc, SPDateFormat.DateOnly);
					}
					else
					{
						return SPUtility.FormatDate(web, utc, SPDateFormat.DateTime);
					}
				}
				return string.Empty;
			}
			else if (IsRealLookupField(field))
			{
				// If it is a real lookup field, 
				// convert the lookup relationship to hyperlink
				var lookups = ParseMultipleLookupValue(Convert.ToString(fieldValue));
				var lookupList = GetLookupList((SPFieldLookup)field);

				var returnStr = new StringBuilder();
				foreach (SPFieldLookupValue lookup in lookups)
				{
					if (returnStr.Length > 0)
					{
						returnStr.Append(";&nbsp;");
					}
					// The display form is looked up once per value. With no display form the link
					// points to "web/?ID=n".
					var dispForm = ListUtility.GetFormByType(lookupList, PAGETYPE.PAGE_DISPLAYFORM);
					string dispFormUrl = string.Empty;
					if (dispForm != null)
					{
						dispFormUrl = dispForm.Url;
					}
					returnStr.AppendFormat("<a href='{0}/{1}?ID={2}'>{3}</a>", web.Url, dispFormUrl, lookup.LookupId, SPHttpUtility.HtmlEncode(lookup.LookupValue));
				}

				return returnStr.ToString();
			}
			else
			{
				string retValue = field.GetFieldValueAsHtml(fieldValue);
				if (field is SPFieldUrl)
				{
					// If it is display as image, give it special process here
					var urlField = field as SPFieldUrl;
					if (urlField.DisplayFormat == SPUrlFieldFormatType.Image)
					{
						var url = new SPFieldUrlValue(Convert.ToString(fieldValue));
						// Image display replaces the library HTML with an IMG tag; the URL is
						// attribute-encoded and the description text-encoded.
						retValue = string.Format("<IMG SRC='{0}' ALT='{1}'/>", SPHttpUtility.HtmlUrlAttributeEncode(url.Url), SPHttpUtility.HtmlEncode(url.Description));
					}
				}
				return ConvertRelativePathsToAbsolute(retValue, GetHostUrl(web.Site.Url) + "/");
			}
		}

		/// <summary>
		/// To parse multi-value field to inlude all its lookup values
		/// </summary>
		/// <param name="fieldValue"></param>
		/// <returns></returns>
		internal static List<SPFieldLookupValue> ParseMultipleLookupValue(string fieldValue)
		{
			var lookups = new List<SPFieldLookupValue>();
			try
			{
				SPFieldLookupValueCollection lookupValues = new SPFieldLookupValueCollection(Convert.ToString(fieldValue));
				foreach (SPFieldLookupValue lookup in lookupValues)
				{
					lookups.Add(lookup);
				}
			}
			catch
			{
				lookups.Clear();
				// manually split the value to make multiple lookup value support,
				// otherwise it is always returning a "-1;#" string.
				var valueParts = fieldValue.Split(new string[] { ";#" }, StringSplitOptions.None);

				// skip if data not valid
				if (valueParts.Length > 0 && valueParts.Length % 2 == 0)
				{
					for (int i = 0; i < valueParts.Length; i += 2)
					{
						var lookupid = Convert.ToInt32(valueParts[i]);
						var lookupValue = Convert.ToString(valueParts[i + 1]);
						var lookup = new SPFieldLookupValue(lookupid, lookupValue);
						lookups.Add(lookup);
					}
				}
			}
			return lookups;
		}

		/// <summary>
		/// Check if it is a all day event. Works only on SPListItem
		/// </summary>
		/// <param name="item">List item to check if it is an all day event</param>
		/// <returns>Is all day event or not</returns>
		public static bool IsAllDayEvent(SPListItem item)
		{
			try
			{
				if (item.ParentList.BaseTemplate == SPListTemplateType.Events)
				{
                    // A missing flag counts as false; a non-bool value throws and is caught below
                    // as false.
                    if (item[SPBuiltInFieldId.fAllDayEvent] != null && (bool)item[SPBuiltInFieldId.fAllDayEvent])
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			// just incase
			catch
			{
				return false;
			}

		}

		/// <summary>
		/// Check if it is a recurrence event. Works only on SPListItem
		/// </summary>
        /// <param name="item">List item to check if it is a recurrence event</param>
        /// <returns>Is recurrence event or not</returns>
		public static bool IsRecurrence(SPListItem item)
		{
			try
			{
				if (item.ParentList.BaseTemplate == SPListTemplateType.Events)
				{
                    if (item[SPBuiltInFieldId.fRecurrence] != null && (bool)item[SPBuiltInFieldId.fRecurrence])
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			// just incase
			catch
			{
				return false;
			}
		}

		public static DateTime GetWebLocalDateTime(SPListItem item, SPField field, DateTime value)
		{
			// Only all-day events are shifted, and only for fields other than Created, StartDate
			// and EndDate. All other items and fields return the value unchanged.
			if (IsAllDayEvent(item) && field.Id != SPBuiltInFieldId.Created && field.Id != SPBuiltInFieldId.StartDate && field.Id != SPBuiltInFieldId.EndDate)
			{
				return item.Web.RegionalSettings.TimeZone.UTCToLocalTime(value);
			}

			return value;
		}

		/// <summary>
		/// Gets the display value from a field's value 
		/// This method will attempt to parse the value according to the column type
		/// </summary>
		/// <param name="item">List item</param>
        /// <param name="field">Column field</param>
		/// <param name="value">Value looking for the display value</param>
		/// <returns>The display value which can be sent to output stream.</returns>
		public static string GetDisplayValue(SPListItem item, SPField field, object value)
		{
			// Non-DateTime values pass through untouched; only DateTime values go through the
			// all-day adjustment before formatting.
			if (value is DateTime)
			{
				value = GetWebLocalDateTime(item, field, (DateTime)value);
			}
			return GetDisplayValue(item.Web, field, value);
		}
		#endregion

		#region Plain Value
		/// <summary>
		/// Convert a multi-value field value to plain value
		/// </summary>
		/// <param name="web">Parent web</param>
		/// <param name="field">Column field</param>
		/// <param name="fieldValue">Multi-value field value</param>
		/// <returns>plain field value</returns>
		public static string GetPlainValue(SPWeb web, SPField field, object fieldValue)
		{
			if (field is SPFieldUser)
			{
				SPFieldUserValueCollection users = new SPFieldUserValueCollection(web, Convert.ToString(fieldValue));
				return field.GetFieldValueAsText(users);
			}
			else if (IsRealLookupField(field))
			{
				SPFieldLookupValueCollection coll = new SPFieldLookupValueCollection(Convert.ToString(fieldValue));
				return field.GetFieldValueAsText(coll);
			}
			else if (field is SPFieldUrl)
			{
				SPFieldUrlValue fileValue = new SPFieldUrlValue(Convert.ToString(fieldValue));
				// Returns the lowercased description, not the URL, unlike the text helpers that
				// return the URL.
				return fileValue.Description.ToLower();
			}
			return field.GetFieldValueAsText(fieldValue);
		}

		#endregion

		/// <summary>
		/// Make sure all relative paths in a html string are converted to absolute
		/// </summary>
		/// <param name="text">html string</param>
		/// <param name="absoluteUrl">Absolute url prefixes</param>
		/// <returns></returns>
		private static string ConvertRelativePathsToAbsolute(string text, string absoluteUrl)
		{
			// Prefixes absoluteUrl to every double-quoted src or href value that does not start
			// with "http" or "file". Single-quoted attributes are not matched and stay relative.
			var html = Regex.Replace(text,
				"<(.*?)(src|href)=\"(?!(http|file))(.*?)\"(.*?)>",
				("<$1$2=\"" + absoluteUrl + "$4\"$5>"),
				(RegexOptions.IgnoreCase | RegexOptions.Multiline));

			// Sometimes the return value may be the host url and ended with "/", remove it.
			return html.Replace(absoluteUrl + "/", absoluteUrl);
		}
		
		/// <summary>
		/// Extract the http(s)://hostname from a url，such as http://hostname/sitecollection/web
		/// </summary>
		/// <param name="siteUrl">Web Url of the SharePoint Site, such as http://hostname/sitecollection/web</param>
		/// <returns>Host Url of the SharePoint Site, such as http://hostname. If it is not in right format, return the original url.</returns>
		public static string GetHostUrl(string siteUrl)
		{
			string pattern = "http(s)?://[^/]+";

			// Create the RegEx object
			Match m = Regex.Match(siteUrl, pattern, RegexOptions.IgnoreCase);
			if (m.Success)
			{
				// return the matched string
				return siteUrl.Substring(m.Index, m.Length);
			}
			else
			{
				// Return original one since it don't match
				return siteUrl;
			}
		}
		#region FieldValue
		/// <summary>
		/// Gets the display value from a list item's column field
		/// </summary>
		/// <param name="item">List Item</param>
        /// <param name="field">Column field</param>
		/// <returns>The display value which can be sent to output stream,
		/// If field is not a column in item, return string.Empty</returns>
		public static string GetDisplayValue(SPListItem item, SPField field)
		{
			try
			{
				return GetDisplayValue(item, field, item[field.Id]);
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the lookup list of lookup field
		/// </summary>
		/// <param name="lookupField"></param>
		/// <returns></returns>
		public static SPList GetLookupList(SPFieldLookup lookupField)
		{

			// Lookups to the field's own web run with system account privileges. Cross-web lookups
			// and lists without a parent use RunWithoutAccessDenied. An open or access failure
			// returns null.
			SPSite site = null;
			if (lookupField.ParentList != null)
			{
                site = lookupField.ParentList.ParentWeb.Site;

				// "Self" marks a lookup into the same list, so no web needs to be opened.
				if (lookupField.LookupList == "Self")
				{
					return lookupField.ParentList;
				}
				else if (lookupField.LookupWebId == lookupField.ParentList.ParentWeb.ID)
				{
					SPList list = null;
					SecurityUtility.RunWithSystemAccountPrivileges(site,
					 (sites) =>
					 {
						 try
						 {
							 SPWeb web = site.OpenWeb(lookupField.ParentList.ParentWeb.ID);
							 list = web.Lists[new Guid(lookupField.LookupList)];
						 }
						 catch
						 {
						 }
					 });
					return list;
				}
			}
			else
			{
                // for column that not attached to list. e.g. Site Column
				site = SPContext.Current.Site;
			}
			{
				SPList list = null;

				Guid webId = lookupField.LookupWebId;
				// new Guid throws here for a non-GUID LookupList value; this line is outside the
				// inner try.
				Guid listId = new Guid(lookupField.LookupList);
				SecurityUtility.RunWithoutAccessDenied(delegate()
				{
				try
				{
					SPWeb web = site.OpenWeb(webId);
					{
						list = web.Lists[listId];
					}
				}
				catch { }
				});
				return list;

			}
		}

        /// <summary>
        /// Gets lookup list of lookup field, pass in web instance
        /// </summary>
        /// <param name="site"></param>
        /// <param name="lookupField"></param>
        /// <returns></returns>
        public static SPList GetLookupList(SPSite site, SPFieldLookup lookupField)
        {
            SPList lookupList = null;

            try
            {
                SPWeb lookupWeb = site.OpenWeb(lookupField.LookupWebId);
                {
                    lookupList = lookupWeb.Lists[new Guid(lookupField.LookupList)];
                }
            }
            // If anything error, mainly for the AccessDenied error, return null;
            catch (Exception)
            {
            }

            return lookupList;
        }

		public static SPList GetLookupList(SPWeb web, SPFieldLookup lookupField)
		{
			return GetLookupList(web.Site, lookupField);
		}

		public static List<SPListItem> GetLookupItems(SPListItem item, SPFieldLookup lookupField)
		{
			List<SPListItem> lookupItems = new List<SPListItem>();

			SPList lookupList = GetLookupList(lookupField);
			if (lookupList != null)
			{
				if (lookupField.AllowMultipleValues)
				{
					SPFieldLookupValueCollection coll = item[lookupField.Id] as SPFieldLookupValueCollection;

                    if (coll != null)
                    {
                        foreach (SPFieldLookupValue lookupValue in coll)
                        {
                            // A referenced item that no longer exists or cannot be read is
                            // skipped, not fatal.
                            TryCatch.Run(delegate()
                            {
                                if (lookupValue.LookupValue != null)
                                {
                                    lookupItems.Add(lookupList.GetItemById(lookupValue.LookupId));
                                }
                            });
                        }
                    }

					return lookupItems;
				}
				else
				{
					// Single-value lookups are read through the string form of the item value. A
					// missing lookup value adds nothing.
					SPFieldLookupValue value = new SPFieldLookupValue(Convert.ToString(item[lookupField.Id]));
					if (value.LookupValue != null)
					{
						lookupItems.Add(lookupList.GetItemById(value.LookupId));
					}
				}
			}

			return lookupItems;
		}

		public static bool IsRealLookupField(SPField field)
		{
			if (field is SPFieldLookup)
			{
				SPFieldLookup lookupField = field as SPFieldLookup;

				// SPFieldLookup can be a "UserInfo" or "Docs" which looks look a hidden field, 
				// the CAML generated is an Outer/Inner join instead of an Outer/Outer join.

				if (lookupField.LookupList != "Docs"
					&& lookupField.LookupList != "UserInfo")
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Related Field
		/// <summary>
		/// Walks a dotted field path item by item. Each real lookup step fans out over every
		/// referenced item, so one item can yield several values. A field name not found at any
		/// step contributes nothing.
		/// </summary>
		private static List<object> GetRelatedValues(SPListItem item,
			List<string> sequenceFieldNames, int fromIndex)
		{
			List<object> retValues = new List<object>();

			string fieldName = sequenceFieldNames[fromIndex];
			SPField field = null;
			try
			{
				field = item.Fields[fieldName];
			}
			// Filed not found
			catch { return retValues; }


			// Only real lookup fields are followed further. For any other field the remaining path
			// segments are ignored and this field's own value is returned.
			if (sequenceFieldNames.Count > fromIndex + 1)
			{
				if (IsRealLookupField(field))
				{
					SPFieldLookup lookupField = field as SPFieldLookup;
					List<SPListItem> lookupItems = GetLookupItems(item, lookupField);
					List<object> relatedValues = new List<object>();
					foreach (SPListItem lookupItem in lookupItems)
					{
						// A failure on one referenced item is swallowed so the values from the
						// other items are still collected.
						TryCatch.Run(delegate()
						{
							relatedValues.AddRange(GetRelatedValues(lookupItem, sequenceFieldNames, fromIndex + 1));
						});
					}
					return relatedValues;
				}

				// In this case, it only makes sense when the next field isn't exist or not a normal field
				retValues.Add(item[field.Id]);
			}
			else
			{
				retValues.Add(item[field.Id]);
			}

			return retValues;
		}

		/// <summary>
		/// Resolves the field at the end of the path. Null means a segment is missing, a non-lookup
		/// field sits mid-path, or a lookup list could not be opened.
		/// </summary>
		private static SPField GetRelatedField(SPList list, List<string> sequenceFieldNames, int fromIndex)
		{
			string fieldName = sequenceFieldNames[fromIndex];
			SPField field = null;
			try
			{
				field = list.Fields[fieldName];
			}
			// Filed not found
			catch { return null; }


			if (sequenceFieldNames.Count > fromIndex + 1)
			{
				if (IsRealLookupField(field))
				{
					SPFieldLookup lookupField = field as SPFieldLookup;
					SPList lookupList = GetLookupList(lookupField);
					if (lookupList != null)
					{
						return GetRelatedField(lookupList, sequenceFieldNames, fromIndex + 1);
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			else
			{

				return field;
			}
		}

		/// <summary>
		/// True when any lookup along the path, except the last segment, allows multiple values.
		/// The last field's own multi-value setting is never checked here.
		/// </summary>
		private static bool HasMultiValues(SPList list, List<string> sequenceFieldNames, int fromIndex)
		{
			string fieldName = sequenceFieldNames[fromIndex];
			SPField field = null;
			try
			{
				field = list.Fields[fieldName];
			}
			// Filed not found
			catch { return false; }


			if (sequenceFieldNames.Count > fromIndex + 1)
			{
				if (IsRealLookupField(field))
				{
					SPFieldLookup lookupField = field as SPFieldLookup;

					if (lookupField.AllowMultipleValues)
					{
						return true;
					}

					SPList lookupList = GetLookupList(lookupField);
					if (lookupList != null)
					{
						return HasMultiValues(lookupList, sequenceFieldNames, fromIndex + 1);
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{

				return false;
			}
		}

		/// <summary>
		/// Get the related filed's item value
		/// </summary>
		/// <param name="item">List item</param>
		/// <param name="fieldName">Separated by '.', such as Lookup.Field1</param>
		/// <returns></returns>
		public static object GetRelatedValue(SPListItem item, string fieldName)
		{
			List<string> sequenceFieldNames = ParseFieldName(fieldName);

			if (sequenceFieldNames.Count > 0)
			{
				// Values, end field and multi-value flag are each computed by a separate walk over
				// the same path.
				List<object> retValues = GetRelatedValues(item, sequenceFieldNames, 0);
				SPField field = GetRelatedField(item.ParentList, sequenceFieldNames, 0);
                bool hasMultiValues = HasMultiValues(item.ParentList, sequenceFieldNames, 0);

                if (hasMultiValues)
                {
                    // Lookup, user and multi-choice values are appended raw. Other types are first
                    // reduced to their single display text, then all values are joined with ";#".
                    if (IsRealLookupField(field) || field is SPFieldUser || field is SPFieldMultiChoice)
                    {
                        StringBuilder returnStr = new StringBuilder();
                        for (int i = 0; i < retValues.Count; i++)
                        {
                            if (i > 0)
                            {
                                returnStr.Append(";#");
                            }

                            returnStr.Append(retValues[i]);
                        }
                        return returnStr.ToString();
                    }
                    else
                    {
                        StringBuilder returnStr = new StringBuilder();
                        for (int i = 0; i < retValues.Count; i++)
                        {
                            if (i > 0)
                            {
                                returnStr.Append(";#");
                            }

							// GetFieldType is passed a field that can be null when the path does
							// not resolve; this call assumes the path resolved.
							returnStr.Append(GetSingleTextValue(item.Web, GetFieldType(field),retValues[i]));
                        }
                        return returnStr.ToString();
                    }
                }

				if (retValues.Count > 0)
				{
					// Single-valued paths return the raw first value, not a string.
					return retValues[0];
				}
				else
				{
					return null;
				}
			}
			else
			{

				return null;
			}
		}


		public static SPField GetRelatedField(SPList list, string fieldName)
		{
			List<string> sequenceFieldNames = ParseFieldName(fieldName);
			if (sequenceFieldNames.Count > 0)
			{

				SPField field = GetRelatedField(list, sequenceFieldNames, 0);

                //Only a few cases that we can support filter/groupby on a multi-value properties,
                bool hasMultiValues = HasMultiValues(list, sequenceFieldNames, 0);

                if (hasMultiValues)
                {
                    // For a multi-value path ending in a non-lookup, non-user field, an unattached
                    // multi-choice field is built so callers treat the values as a set.
                    if (field is SPFieldLookup || field is SPFieldUser)
                    {
                        return field;
                    }
                    else
                    {
                        return new SPFieldMultiChoice(field.ParentList.Fields,
                            field.TypeAsString, field.TypeDisplayName);
                    }

                }
                return field;
			}
			else
			{

				return null;
			}
		}

		/// <summary>
		/// If you are dependent the related field on multiple fields with odd shape of names,
		/// use this method to escape your field name for easing it later
		/// </summary>
		/// <param name="fieldName">Text Field Name</param>
		/// <returns>Escaped Field Name</returns>
		public static string EscapeFieldName(string fieldName)
		{
			// Wraps the name in double quotes when it contains '.', '[' or ']'. Backslash, double
			// quote and a leading '(' are backslash-escaped and also force quoting. Example: a.b
			// becomes "a.b", and x"y becomes "x\"y".
			StringBuilder escapedFieldName = new StringBuilder();
			bool needEscaped = false;

			for (int i = 0; i < fieldName.Length; i++)
			{
				var c = fieldName[i];
				if (c == RelatedSeperator || c == '[' || c == ']')
				{
					needEscaped = true;
				}
				else if (c == '\\' || c == '\"' || (i == 0 && c == '('))
				{
					escapedFieldName.Append('\\');
					needEscaped = true;
				}
				escapedFieldName.Append(c);
			}

			if (needEscaped)
			{
				escapedFieldName.Insert(0, '\"');
				escapedFieldName.Append('\"');
			}

			return escapedFieldName.ToString();
		}

		public static List<string> ParseFieldName(string fieldName)
		{
            // Splits on '.' outside quotes and brackets, then unquotes quoted segments. Empty
            // segments and quoted segments with no closing quote are dropped.
            var segments = SentenceParser.ParseParameters(fieldName, RelatedSeperator, true, true);
			var sequenceFieldNames = new List<string>();

			foreach (var segment in segments)
			{
				if (segment.Length <= 0)
				{
					continue;
				}
				if (segment[0] == '\"')
				{
					int pos = QuotationParser.FindQuotation(segment, 1);
					if (pos > 1)
					{
                        sequenceFieldNames.Add(QuotationParser.RemoveEscape(segment.Substring(1, pos - 1)));
					}
				}
				else
				{
					sequenceFieldNames.Add(segment);
				}
			}

            return sequenceFieldNames;
		}

		/// <summary>
		/// Depth-first search of user fields across lookup chains. trackNode records the lists
		/// already on the path, so cyclic lookups stop instead of recursing forever.
		/// </summary>
		private static List<string> GetAllRelatedUserFields(SPList list, LookupTrackNode trackNode)
		{
			var userFieldNames = new List<string>();
			for (int i = 0; i < list.Fields.Count; i++)
			{
				SPField field = null;
				try
				{
                    field = list.Fields[i];
				}
				catch 
				{
					continue;
				}
				
				TryCatch.Run(delegate()
				{
                    string title = field.Title;
					if (field is SPFieldUser)
					{
                        userFieldNames.Add(EscapeFieldName(title));
					}
					else if (IsRealLookupField(field))
					{
						SPFieldLookup lookupField = field as SPFieldLookup;
						SPList lookupList = GetLookupList(lookupField);

						if (lookupList != null && !trackNode.Track(lookupList.ID))
						{
							var newTrackNode = new LookupTrackNode();
							newTrackNode.previous = trackNode;
							newTrackNode.lookupId = lookupList.ID;
							var relatedFields = GetAllRelatedUserFields(lookupList, newTrackNode);
							foreach (string relatedField in relatedFields)
							{
								// Nested names are prefixed with the lookup field's title
								// unescaped; only the innermost user field title is escaped.
								userFieldNames.Add(title + RelatedSeperator + relatedField);
							}
						}
					}
				});
			}

			return userFieldNames;
		}

		/// <summary>
		/// Gets all the user field names, including lookup relationships. 
		/// The dot relationship field in user field will also be returned
		/// </summary>
		/// <param name="list">SharePoint List</param>
		/// <returns>String names</returns>
		public static List<string> GetAllRelatedUserFields(SPList list)
		{
			return GetAllRelatedUserFields(list, new LookupTrackNode());
		}

        /// <summary>
        /// Gets user field names in the given list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<string> GetRelatedUserFields(SPList list)
        {
            var userFieldNames = new List<string>();
            for (int i = 0; i < list.Fields.Count; i++)
            {
                SPField field = null;
                try
                {
                    field = list.Fields[i];
                }
                catch
                {
                    continue;
                }

                TryCatch.Run(delegate()
                {
                    string title = field.Title;
                    if (field is SPFieldUser)
                    {
                        userFieldNames.Add(EscapeFieldName(title));
                    }
                });
            }

            return userFieldNames;
        }
		#endregion

        /// <summary>
        /// Well, sometimes the field is reported as one type during definition, 
        /// but it is shown in another type of CAML ,so give it a special treatment
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
		public static SPFieldType GetFieldType(SPField field)
		{
			// Order matters: subclasses must be tested before their base types. MultiColumn maps
			// to Text and RatingScale to MultiChoice. User must come before the lookup check.
			if (field is SPFieldAllDayEvent)
			{
				return SPFieldType.AllDayEvent;
			}
			else if (field is SPFieldAttachments)
			{
				return SPFieldType.Attachments;
			}
			else if (field is SPFieldBoolean)
			{
				return SPFieldType.Boolean;
			}
			else if (field is SPFieldCalculated)
			{
				return SPFieldType.Calculated;
			}
			else if (field is SPFieldChoice)
			{
				return SPFieldType.Choice;
			}
			else if (field is SPFieldComputed)
			{
				return SPFieldType.Computed;
			}
			else if (field is SPFieldCrossProjectLink)
			{
				return SPFieldType.CrossProjectLink;
			}
			else if (field is SPFieldCurrency)
			{
				return SPFieldType.Currency;
			}
			else if (field is SPFieldDateTime)
			{
				return SPFieldType.DateTime;
			}
			else if (field is SPFieldFile)
			{
				return SPFieldType.File;
			}
			else if (field is SPFieldModStat)
			{
				return SPFieldType.ModStat;
			}
			else if (field is SPFieldMultiChoice)
			{
				return SPFieldType.MultiChoice;
			}
			else if (field is SPFieldMultiColumn)
			{
				return SPFieldType.Text;
			}
			else if (field is SPFieldMultiLineText)
			{
				return SPFieldType.Note;
			}
			else if (field is SPFieldNumber)
			{
				return SPFieldType.Number;
			}
			else if (field is SPFieldPageSeparator)
			{
				return SPFieldType.PageSeparator;
			}
			else if (field is SPFieldRatingScale)
			{
				return SPFieldType.MultiChoice;
			}
			else if (field is SPFieldRecurrence)
			{
				return SPFieldType.Recurrence;
			}
			else if (field is SPFieldText)
			{
				return SPFieldType.Text;
			}
			else if (field is SPFieldUrl)
			{
				return SPFieldType.URL;
			}
			else if (field is SPFieldUser)
			{
				return SPFieldType.User;
			}
			else if (IsRealLookupField(field))
			{
				return SPFieldType.Lookup;
			}
			else if (field is SPFieldWorkflowStatus)
			{
				return SPFieldType.WorkflowStatus;
			}
			else
			{
				return field.Type;
			}
		}

		/// <summary>
		/// Check if the value is serializable. Cannot be serialized, just ignore it,
		/// or you cannot save it or use it in RuleEngine.
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		public static bool ValueSerializable(SPField field)
		{
			// A field with no FieldValueType counts as not serializable.
			if (field.FieldValueType != null && field.FieldValueType.IsSerializable)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool IsNormalField(SPField field)
		{
            // Visible non-computed fields count as normal. Function fields, the document library
            // name, size and type fields, and DiscussionTitle are let through even when hidden or
            // computed.
            if ((!field.Hidden && !(field is SPFieldComputed)) || IsFunctionField(field) || 
                IsDocumentLibNormalField(field) || field.Id == SPBuiltInFieldId.DiscussionTitle)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

        private static bool IsDocumentLibNormalField(SPField field)
        {
            return field.ParentList != null && 
                   field.ParentList is SPDocumentLibrary &&
                   (field.InternalName == "FileLeafRef" || field.InternalName == "ImageSize" || field.InternalName == "FileType");
        }

        public static bool IsDisplayInformationField(SPField field)
        {
            return field.InternalName == "Workspace" || field.InternalName == "RecurrenceData";
        }

		public static bool IsSpecialField(string fieldName)
		{
			// Exact, case-sensitive match against the SpecialFieldType enum member names.
			foreach(string specialFieldName in Enum.GetNames(typeof(SpecialFieldType))) {
				if (specialFieldName.Equals(fieldName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks whether the given field is one of the common list fields
		/// (Editor, Modified, Modified by, Author, Created by & Created)
		/// </summary>
		/// <param name="field">Field to check</param>
		public static bool IsListCommonField(SPField field)
		{
            return field.InternalName == "Editor" ||
                   field.InternalName == "Modified_x0020_By" ||
                   field.InternalName == "Modified" ||
                   field.InternalName == "Author" ||
                   field.InternalName == "Created_x0020_By" ||
                   field.InternalName == "Created" ||
                   field.InternalName == "Created_x0020_Date";
		}

        /// <summary>
        /// Checks whether the given field is a functional field 
        /// </summary>
        /// <param name="field">Field to check</param>
        public static bool IsFunctionField(SPField field)
        {
            return field.InternalName == "TaskGroup" ||
                   field.InternalName == "Approved" ||
                   field.InternalName == "ContentType" ||
                   field.InternalName == "WorkflowName" ||
                   field.InternalName == "Workspace" ||
                   field.InternalName == "RecurrenceData";
        }

        /// <summary>
        /// Whether the given field can be displayed in the disp.aspx
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
        public static bool ShowInDisplayForm(SPField field)
        {
            // && binds tighter than ||, so document library normal fields are always shown,
            // whatever the other flags say.
            return IsNormalField(field) && field.ShowInVersionHistory != false && field.ShowInDisplayForm != false && !IsFunctionField(field) || IsDocumentLibNormalField(field);
        }

        /// <summary>
        /// Whether the given field can be displayed in the editform.aspx
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
	    public static bool ShowInEditForm(SPField field)
        {
            // FileLeafRef bypasses every other check and is always editable.
            return IsNormalField(field) && field.ShowInVersionHistory != false && field.ShowInEditForm != false && !IsFunctionField(field) || field.InternalName == "FileLeafRef";
        }

        /// <summary>
        /// Check if the given field is a field from InfoPath
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
        public static bool IsInfoPathField(SPField field)
        {
            return field.Group == "Microsoft Office InfoPath" && !field.Hidden;
        }

        /// <summary>
        /// Whether the given field can be displayed in listedit.aspx
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
        public static bool ShowInListSettings(SPField field)
        {
            return IsNormalField(field) && field.ShowInVersionHistory != false && field.ShowInListSettings != false;
        }

        /// <summary>
        /// Whether the given field can be displayed in newform.aspx
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
        public static bool ShowInNewForm(SPField field)
        {
            return IsNormalField(field) && field.ShowInVersionHistory != false && field.ShowInNewForm != false && !IsFunctionField(field);
        }
        /// <summary>
        /// Whether the given field can be displayed in all item forms
        /// </summary>
        /// <param name="field">The field</param>
        /// <returns></returns>
        public static bool ShowInViewForms(SPField field)
        {
            return IsNormalField(field) && field.ShowInVersionHistory != false && field.ShowInViewForms != false;
        }

		/// <summary>
		/// Checks if the field contains real email addresses
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
        public static bool DoesFieldContainEmailAddress(SPField field)
        {
            // Only text, multi-choice or real lookup-like columns qualify. User, built-in,
            // child-count and workflow status columns are excluded.
            return (field is SPFieldText || field is SPFieldMultiChoice || field is SPFieldLookup) && IsNormalField(field) 
                && !(field is SPFieldUser) && !IsBuiltInField(field) && !IsItemChildCountField(field) && !IsFolderChildCountField(field) && !IsWorkflowStatusField(field);
        }

        public static bool IsBuiltInField(SPField field)
        {
            return field.Id == SPBuiltInFieldId.ParentLeafName ||
				   field.Id == SPBuiltInFieldId.ParentVersionString ||
				   IsTargetAudienceField(field) ||
				   field.Id == SPBuiltInFieldId._ModerationStatus ||
				   field.Id == SPBuiltInFieldId.ConnectionType ||
				   field.Id == SPBuiltInFieldId._CopySource ||
				   field.Id == SPBuiltInFieldId._UIVersionString ||
				   field.Id == SPBuiltInFieldId._CheckinComment ||
				   field.Id == SPBuiltInFieldId.OffsiteParticipant ||
				   field.Id == SPBuiltInFieldId.OffsiteParticipantReason ||
				   field.Id == SPBuiltInFieldId.WorkflowOutcome ||
				   field.Id == SPBuiltInFieldId.WorkflowName ||
				   field.Id == SPBuiltInFieldId.ItemChildCount ||
				   field.Id == SPBuiltInFieldId.Purpose ||
				   field.Id == SPBuiltInFieldId.ContentType ||
			   field.InternalName == "_ModerationComments" ||
				   field.InternalName == "File_x0020_Type" ||
				   field.InternalName == "OffsiteParticipant" ||
				   field.InternalName == "OffsiteParticipantReason" ||
				   field.InternalName == "WorkflowOutcome" ||
				   field.InternalName == "WorkflowName" ||
				   field.InternalName == "_CopySource" ||
				   field.InternalName == "_UIVersionString";
        }

		/// <summary>
		/// Check if the field is a "TargetAudience" field, this is a built-in field in all SPList
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		private static bool IsTargetAudienceField(SPField field)
		{
			// Compared by id, since the audience field is matched here by this fixed GUID.
			return field.Id == new Guid("61cbb965-1e04-4273-b658-eedaa662f48d");
		}

		/// <summary>
		/// Check if the field is a workflow status field
		/// </summary>
		/// <param name="field">Worflow status field</param>
		/// <returns></returns>
        private static bool IsWorkflowStatusField(SPField field)
        {
            return field.Type == SPFieldType.WorkflowStatus;
        }

		/// <summary>
        /// Check if the field is FolderChildCount
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private static bool IsFolderChildCountField(SPField field)
        {
            return field is SPFieldLookup && field.InternalName == "FolderChildCount";
        }

		/// <summary>
        /// Check if the field is ItemChildCount
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private static bool IsItemChildCountField(SPField field)
		{
			return field is SPFieldLookup && field.InternalName == "ItemChildCount";
        }

		public static string GetSpecialFieldValue(SPListItem item, string fieldName)
		{
			SPList itemList = item.ParentList;
			if (fieldName.Equals(SpecialFieldType.ListTitle.ToString()))
			{
				return itemList.Title;
			}
			else if (fieldName.Equals(SpecialFieldType.ListAbsoluteUrl.ToString()))
			{
				// The default view URL is server-relative, so only scheme and host are prefixed.
				return GetHostUrl(itemList.ParentWeb.Site.Url) + itemList.DefaultViewUrl;
			}
			else if (fieldName.Equals(SpecialFieldType.ListLink.ToString()))
			{
				string url = GetSpecialFieldValue(item, SpecialFieldType.ListAbsoluteUrl.ToString());
				return ConvertUrlToLink(url, itemList.Title);
			}
			else if (fieldName.Equals(SpecialFieldType.WebTitle.ToString()))
			{
				return itemList.ParentWeb.Title;
			}
			else if (fieldName.Equals(SpecialFieldType.WebAbsoluteUrl.ToString()))
			{
				return itemList.ParentWeb.Url;
			}
			else if (fieldName.Equals(SpecialFieldType.WebLink.ToString()))
			{
				string url = GetSpecialFieldValue(item, SpecialFieldType.WebAbsoluteUrl.ToString());
				return ConvertUrlToLink(url, itemList.ParentWeb.Title);
			}
			else if (fieldName.Equals(SpecialFieldType.ItemDispUrl.ToString()))
			{
				var dispForm = ListUtility.GetFormByType(itemList, PAGETYPE.PAGE_DISPLAYFORM);
                if (itemList.ParentWeb != null && itemList.ParentWeb.Site != null && dispForm != null)
                {
                    // Site URL plus the form's server-relative URL plus the item id. Empty when
                    // the web, site or form is missing.
                    return string.Format("{0}{1}?ID={2}", itemList.ParentWeb.Site.Url, dispForm.ServerRelativeUrl, item.ID);
                }
                else
                {
                    return string.Empty;
                }
			}
			else if (fieldName.Equals(SpecialFieldType.ItemEditUrl.ToString()))
			{
				var editForm = ListUtility.GetFormByType(itemList, PAGETYPE.PAGE_EDITFORM);
                if (itemList.ParentWeb != null && itemList.ParentWeb.Site != null && editForm != null)
                {
                    return string.Format("{0}{1}?ID={2}", itemList.ParentWeb.Site.Url, editForm.ServerRelativeUrl, item.ID);
                }
                else
                {
                    return string.Empty;
                }
			}
			else if (fieldName.Equals(SpecialFieldType.Now.ToString()) || fieldName.Equals(SpecialFieldType.Today.ToString()))
			{
				SPWeb web = itemList.ParentWeb;
                // FormatDate converts to the web's time zone, so it is given the UTC time.
                DateTime now = DateTime.UtcNow;
                if (web != null)
                {
                    if (fieldName.Equals(SpecialFieldType.Now.ToString()))
                    {
                        return SPUtility.FormatDate(web, now, SPDateFormat.DateTime);
                    }
                    else if (fieldName.Equals(SpecialFieldType.Today.ToString()))
                    {
                        return SPUtility.FormatDate(web, now, SPDateFormat.DateOnly);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
			}
			else
			{
				return string.Empty;
			}
		}

        /// <summary>
        /// This method was designed to work properly with all day event.
        /// 
        /// figure out why SPBuiltInFieldId.Modified returns a incorrect value in "Event", also "SPBuiltInFieldId.Modified" is not work in "Event" list.
        /// So it required to parse the date time to user timezone. and then to SPBuiltInFieldId.Modified
        /// The cause of the issue is : It retrieves Modified as UTC, but the XSLT won't treat it as UTC
        /// 
        /// To more information, check example 2 at http://support.microsoft.com/kb/903587 to get a general idea about what to do to get this property to work correctly.
        /// </summary>
        /// <param name="item">Instance of list item eg. new event item</param>
        /// <returns>A date object</returns>
		public static DateTime GetModified(SPListItem item)
		{
            // A null Modified value returns DateTime.MinValue. On an events list an unreadable
            // value also returns MinValue.
            if (item[SPBuiltInFieldId.Modified] != null)
			{
				if (item.ParentList.BaseTemplate == SPListTemplateType.Events)
				{
					try
					{
                        DateTime modified = (DateTime)item[SPBuiltInFieldId.Modified];
                        bool isAllDayEvent = Convert.ToBoolean(item[SPBuiltInFieldId.fAllDayEvent]);
						if (isAllDayEvent)
						{
							SPTimeZone timezone = item.Web.RegionalSettings.TimeZone;
							// Only all-day events are shifted from UTC to web-local time; other
							// items return Modified as stored.
							modified = timezone.UTCToLocalTime(modified);
						}
						return modified;
					}
					catch
					{
						return DateTime.MinValue;
					}
				}
				else
				{
                    return (DateTime)item[SPBuiltInFieldId.Modified];
				}
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// An empty or null description falls back to the URL itself as link text.
		/// </summary>
		public static string ConvertUrlToLink(string url, string description)
		{
			if (string.IsNullOrEmpty(description))
			{
				description = url;
			}
			return string.Format(@"<a href=""{0}"">{1}</a>", SPHttpUtility.HtmlUrlAttributeEncode(url), SPHttpUtility.HtmlEncode(description));
		}

		#region Private mostly used methods

		#region SPField Meta

		public static void SetFieldMetaValue(SPField field, string attrName, string attrValue)
		{
			// Calls a non-public SharePoint method by name through reflection; a missing or
			// renamed method throws at run time, not at compile time.
			field.GetType().InvokeMember(
				"SetFieldAttributeValue",
				BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
				null, field, new object[] { attrName, attrValue });
		}

		public static string GetFieldMetaValue(SPField field, string attrName)
		{
			object retValue = field.GetType().InvokeMember(
				"GetFieldAttributeValue",
				BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
				null, field, new object[] { attrName });

			return Convert.ToString(retValue);
		}

		public static void RemoveFieldMetaValue(SPField field, string attrName)
		{
			field.GetType().InvokeMember(
				"RemoveFieldAttributeValue",
				BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
				null, field, new object[] { attrName });
		}

		public static void SetFieldSchemaNode(SPField field, string nodeName, string xml)
		{
			field.GetType().InvokeMember(
				"SetInnerXmlForNode",
				BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
				null, field, new object[] { nodeName, xml });
		}

		public static XmlNode GetFieldSchemaNode(SPField field, string nodeName)
		{
			object retValue = field.GetType().InvokeMember(
				"GetNodeFromXmlDom",
				BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
				null, field, new object[] { nodeName });

			return retValue as XmlNode;
		}


		#endregion
		#endregion
	}
}
