/*
 * Builds the list of columns a user may filter on. Each field that passes
 * FieldUtility.IsNormalField and the display permission check becomes a ColumnSetting with its
 * title, internal name and a type string. The type string is the field's effective data type, not
 * its declared one, so lookups report the type of their target field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

using ElriFen.Integration.Permission;
using ElriFen.SharePoint.Security;

using ElriFen.ListManagement.AdvancedFilter.Model;
using ElriFen.ListManagement.Core.Utils;

namespace ElriFen.ListManagement.AdvancedFilter.BL
{
	public class ListFieldsFilter
	{
		readonly SPList list;

		readonly IColumnPermission columnPermission;
		readonly SPUser user;

		public ListFieldsFilter(SPList list, SPUser user)
		{
			this.list = list;
			this.user = user;

			// The permission checker is bound to this list once and reused for every field.
			this.columnPermission = PermissionFactory.Create<IColumnPermission>(this.list);
		}

		/// <summary>
		/// Return all available fields in current context
		/// </summary>
		/// <returns></returns>
		public List<ColumnSetting> GetColumnsCanFilter()
		{
			List<ColumnSetting> availableFields = new List<ColumnSetting>();

			foreach (SPField field in list.Fields)
			{
				if (FieldUtility.IsNormalField(field))
				{
					if (!columnPermission.DoesUserHavePermissionToAccessField(user, SPControlMode.Display, field))
						continue;

					ColumnSetting cs = new ColumnSetting();
					cs.DisplayName = field.Title;
					cs.InternalName = field.InternalName;
					cs.ColumnType = GetFieldTypeString(field);
					availableFields.Add(cs);
				}
			}
			return availableFields;
		}

		private string GetFieldTypeString(SPField field)
		{
			var realType = field.TypeAsString;
			// Child count fields are reported as Integer before the type switch is reached.
			if (field.Id == SPBuiltInFieldId.FolderChildCount || field.Id == SPBuiltInFieldId.ItemChildCount)
			{
				realType = SPFieldType.Integer.ToString();
				return realType;
			}
			//check for field type
			switch (field.Type)
			{
				case SPFieldType.Calculated:
					// A calculated field reports its output type, for example Number or Text.
					realType = (field as SPFieldCalculated).OutputType.ToString();
					break;
				case SPFieldType.Currency:
					realType = SPFieldType.Number.ToString();
					break;
				case SPFieldType.Lookup:
					// switch to system account and it will accept ajax and other call correctly
					SecurityUtility.RunWithSystemAccountPrivileges(list, spList =>
					{
						SPFieldLookup lookupField = (field as SPFieldLookup);
						SPSite site = spList.ParentWeb.Site;
						if (lookupField.LookupWebId != spList.ParentWeb.ID)
						{
							using (SPWeb web = site.OpenWeb(lookupField.LookupWebId))
							{
								SPList sourceList = web.Lists[new Guid(lookupField.LookupList)];
								realType = sourceList.Fields.GetFieldByInternalName(lookupField.LookupField).TypeAsString;
							}
						}
						else if (!string.IsNullOrEmpty(lookupField.LookupList))
						{
							SPList sourceList = spList.ParentWeb.Lists[new Guid(lookupField.LookupList)];
							realType = sourceList.Fields.GetFieldByInternalName(lookupField.LookupField).TypeAsString;
						}
					});

					break;
			}
			return realType;
		}
	}
}
