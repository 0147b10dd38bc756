/*
 * Facade that a page or handler builds per request from a list and a user. It hands out lazily
 * created helpers for column discovery with permission checks, for choice and lookup options, and
 * for CAML generation from the user's saved setting. The setting is loaded on first use and then
 * kept. A setting saved through SettingHelper later is seen only if this instance has not read one
 * yet.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Microsoft.SharePoint;

using ElriFen.ListManagement.AdvancedFilter.Model;

namespace ElriFen.ListManagement.AdvancedFilter.BL
{
	public class FilterSystem
	{
		SPList list;
		FilterSetting setting;
		ListFieldsFilter columnFilter;
		FilterCamlMaker camlMaker;
		ColumnSchemaAnalizer analizer;

		/// <summary>
		/// Empty when no user is set, which SettingHelper maps to the shared anonymous key.
		/// </summary>
		string LoginName
		{
			get
			{
				if (User != null)
					return User.LoginName;
				return string.Empty;
			}
		}

		FilterSetting Setting
		{
			get
			{
				if (setting == null)
				{
					// Stays null when the user has nothing saved, and is then reloaded on every
					// access.
					setting = SettingHelper.Load(list, LoginName);
				}
				return setting;
			}
		}

		ListFieldsFilter ColumnFilter
		{
			get
			{
				if (columnFilter == null)
				{
					columnFilter = new ListFieldsFilter(list, User);
				}
				return columnFilter;
			}
		}

		FilterCamlMaker CamlMaker
		{
			get
			{
				if (camlMaker == null)
				{
					camlMaker = new FilterCamlMaker(Setting);
				}
				return camlMaker;
			}
		}

		ColumnSchemaAnalizer SchemaAnalizer
		{
			get
			{
				if (analizer == null)
				{
					analizer = new ColumnSchemaAnalizer(list);
					// Caps each lookup column at 200 rows of its target list.
					analizer.MaxAllowedLookup = 200;
				}
				return analizer;
			}
		}

		public SPUser User { get; set; }

		public FilterSystem(SPList list, SPUser user)
		{
			this.list = list;
			this.User = user;

		}


		/// <summary>
		/// Return all available columns
		/// </summary>
		/// <returns></returns>
		public List<ColumnSetting> FilterColumns()
		{
			return ColumnFilter.GetColumnsCanFilter();
		}

		public void GenerateWhereNode(XmlNode queryNode)
		{
			if (CamlMaker != null)
				CamlMaker.AppendAdditionalQuery(queryNode);
		}

		public List<string> GetChoiceOptions(string internalName)
		{
			return SchemaAnalizer.GetChoiceOptions(internalName);
		}

		public Dictionary<string, string> GetLookupValues(string internalName)
		{
			return SchemaAnalizer.GetLookupOptions(internalName);
		}

		public Dictionary<string, List<string>> GetAllChoiceOptions()
		{
			Dictionary<string, List<string>> ret = new Dictionary<string, List<string>>();
			// Only columns in the saved configuration are examined, keyed by internal name;
			// without a saved setting the result is empty.
			if (Setting != null && Setting.Configuration != null)
			{
				foreach (var col in Setting.Configuration.Columns)
				{
					var field = list.Fields.GetFieldByInternalName(col.InternalName);
					if (field.Type == SPFieldType.Choice || field.Type == SPFieldType.MultiChoice)
					{
						ret[col.InternalName] = GetChoiceOptions(col.InternalName);
					}
				}
			}
			return ret;
		}

		public List<string> GetAllContentTypes()
		{
			var ret = new List<string>();
			foreach (SPContentType contentType in list.ContentTypes)
			{
				ret.Add(contentType.Name);
			}
			return ret;
		}

		public Dictionary<string, Dictionary<string, string>> GetAllLookupValues()
		{
			Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
			if (Setting != null && Setting.Configuration != null)
			{
				foreach (var col in Setting.Configuration.Columns)
				{
					var field = list.Fields.GetFieldByInternalName(col.InternalName);
					// Folder and item child count fields are lookup-typed, but they are excluded
					// here so that no target list is queried for them.
					if (field.Type == SPFieldType.Lookup && field.Id != SPBuiltInFieldId.FolderChildCount && field.Id != SPBuiltInFieldId.ItemChildCount)
					{
						ret[col.InternalName] = GetLookupValues(col.InternalName);
					}
				}
			}
			return ret;
		}
	}
}
