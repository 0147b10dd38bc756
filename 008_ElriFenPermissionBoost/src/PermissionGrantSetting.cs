/*
 * Holds one list's permission configuration: an ordered list of grant units and a single view
 * permission setting, both created empty by default, although the setters accept any value. The
 * grant control serializes it to XML, and its helpers answer lookups across all units.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost {
	public class PermissionGrantSetting {

		private List<PermissionGrantUnit> permissionGrantUnits = new List<PermissionGrantUnit>();
		public List<PermissionGrantUnit> PermissionGrantUnits {
			get { return this.permissionGrantUnits; }
			set { this.permissionGrantUnits = value; }
		}

		private ViewPermissionSetting viewPermissionSetting = new ViewPermissionSetting();
		public ViewPermissionSetting ViewPermissionSetting {
			get { return this.viewPermissionSetting; }
			set { this.viewPermissionSetting = value; }
		}

		internal bool ContainView(string viewName) {
			return this.ViewPermissionSetting.IsContainView(viewName);
		}

		/// <summary>
		/// True as soon as any unit's form permission lists the field; false when there are no
		/// units.
		/// </summary>
		internal bool ContainEditFormReadOnlyField(string fieldName) {
			bool contain = false;
			foreach (PermissionGrantUnit unit in this.PermissionGrantUnits) {
				if (unit.FormPermission.ContainEditFormReadOnlyField(fieldName)) {
					contain = true;
					break;
				}
			}
			return contain;
		}

		/// <summary>
		/// Collects role definitions from every unit whose condition holds for the item, merging
		/// them through UniqueAddRange; the result is an empty list when no unit matches.
		/// </summary>
		internal List<SPRoleDefinition> GetRoleDefinitionsForAllUnits(SPListItem item) {
			List<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
			foreach (PermissionGrantUnit unit in this.PermissionGrantUnits) {
				if (unit.CheckCondition(item)) {
					ProjectGlobal.UniqueAddRange(roleDefinitions, unit.GetRoleDefinitions(item.Web));
				}
			}
			return roleDefinitions;
		}
	}
}
