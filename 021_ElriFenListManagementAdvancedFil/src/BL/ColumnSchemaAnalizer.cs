/*
 * Supplies the option values a filter UI shows for a list column. Choice fields yield the CHOICE
 * texts from the field's schema XML. Lookup fields yield an ID-to-text map read from the lookup's
 * target list, which may be in another web. Lookup results are cached per internal name for the
 * life of the instance. MaxAllowedLookup caps the rows read, so callers set it before the first
 * lookup query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

using Microsoft.SharePoint;


namespace ElriFen.ListManagement.AdvancedFilter.BL
{
	/// <summary>
	/// Analyze SPField and return avaliable options for UI
	/// </summary>
	public class ColumnSchemaAnalizer
	{
		readonly SPList list;

		/// <summary>
		/// Keyed by field internal name and filled only for lookup fields, so repeated calls for a
		/// non-lookup field check the schema again and return null each time.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> lookupValueCache;

		/// <summary>
		/// Zero or less means GetColumnValues applies no row limit.
		/// </summary>
		public int MaxAllowedLookup { get; set; }

		public ColumnSchemaAnalizer(SPList list)
		{
			this.list = list;
			this.lookupValueCache = new Dictionary<string, Dictionary<string, string>>();
		}

		/// <summary>
		/// Parse SPField and retrieve choice options
		/// </summary>
		/// <param name="internalName">SPField internal name</param>
		/// <returns>List of choices</returns>
		public List<string> GetChoiceOptions(string internalName)
		{
			List<string> options = new List<string>();
			SPField field = list.Fields.GetFieldByInternalName(internalName);
			if (field.Type == SPFieldType.Choice || field.Type == SPFieldType.MultiChoice)
			{
				XmlDocument doc = new XmlDocument();
				// Turns off resolution of external DTDs and entities while the schema is parsed.
				doc.XmlResolver = null;
				doc.LoadXml(field.SchemaXml);
				// Selects CHOICE elements at any depth, so a schema listing Red and Blue yields
				// ["Red", "Blue"]; other field types yield an empty list.
				XmlNodeList nodeList = doc.SelectNodes("//CHOICE");

				options.AddRange(nodeList.Cast<XmlNode>().Select(node => node.InnerText));
			}
			return options;
		}

		/// <summary>
		/// Parse SPField and retrieve lookup options
		/// </summary>
		/// <param name="internalName">SPField internal name</param>
		/// <returns>List of lookup target column values</returns>
		public Dictionary<string, string> GetLookupOptions(string internalName)
		{
			if (lookupValueCache.ContainsKey(internalName))
			{
				return lookupValueCache[internalName];
			}

			Dictionary<string, string> options = null;
			SPField field = list.Fields.GetFieldByInternalName(internalName);
			if (field.Type == SPFieldType.Lookup)
			{
				SPWeb targetWeb = null;
				SPList targetList = null;
				SPFieldLookup lookupField = field as SPFieldLookup;

				// A lookup that points at this same list reuses the existing SPList instead of
				// opening it again.
				if (!string.IsNullOrEmpty(lookupField.LookupList) && new Guid(lookupField.LookupList) == list.ID)
				{
					targetList = list;
				}

				//try to determine web and list since lookup content may crossing lists and webs
				if (targetList == null)
				{
					if (lookupField.LookupWebId != list.ParentWeb.ID)
						targetWeb = list.ParentWeb.Site.OpenWeb(lookupField.LookupWebId);
					else
						targetWeb = list.ParentWeb;
					if (!string.IsNullOrEmpty(lookupField.LookupList))
						targetList = targetWeb.Lists[new Guid(lookupField.LookupList)];
				}

				options = GetColumnValues(targetList, lookupField.LookupField);
				lookupValueCache[internalName] = options;

				// Only a web opened by OpenWeb above is disposed; the context list's own web is
				// left to its owner.
				if (targetWeb != null && targetWeb.ID != list.ParentWeb.ID)
					targetWeb.Dispose();
			}
			return options;
		}

		/// <summary>
		/// Get Column Values
		/// </summary>
		/// <param name="list">The list to get data from</param>
		/// <param name="fieldName">The column name to get values</param>
		/// <returns>A value list</returns>
		private Dictionary<string, string> GetColumnValues(SPList list, string fieldName)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (list == null)
				return values;

			SPQuery query = new SPQuery();
			if (fieldName == "ID")
			{
				query.ViewFields = String.Format("<FieldRef Name='{0}' />", "ID");
			}
			else
			{
				query.ViewFields = String.Format("<FieldRef Name='{0}' /><FieldRef Name='{1}' />", "ID", fieldName);
			}

			if (MaxAllowedLookup > 0)
			{
				query.RowLimit = (uint)MaxAllowedLookup;
			}

			SPListItemCollectionPosition pos;
			// Only the first page of up to MaxAllowedLookup rows is read, because the returned
			// position is not used to fetch more.
			DataTable dt = list.GetDataTable(query, SPListGetDataTableOptions.None, out pos);
			if (dt == null)
				return values;
			// The first column is the key and the last column is the value, so with ViewFields ID
			// and Title, item 5 titled Foo becomes "5" -> "Foo"; a null cell becomes an empty
			// string.
			int columnIndex = dt.Columns.Count - 1;
			foreach (DataRow row in dt.Rows)
			{
				values[row[0].ToString()] = row[columnIndex] != DBNull.Value ? row[columnIndex].ToString() : string.Empty;
			}
			return values;
		}
	}
}
