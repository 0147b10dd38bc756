/*
 * Collects SharePoint principals from the user fields of items in an external list identified by
 * SiteID, WebID and ListID. Both GetMembers overloads open that list with elevated privileges and
 * apply Condition only when EnableCondition is set. Each item that comes back is passed, with
 * UserFieldRecipientSetting, to ProjectGlobal to read its members. The overloads differ in the
 * context they pass, an item or a list, and in how much failure they absorb.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

using Microsoft.SharePoint;

using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;

namespace ElriFen.PermissionBoost {
	[Serializable]
	public class ListFieldsUnit {
		#region Method

		/// <summary>
		/// Exceptions raised while opening the external list are not caught here and reach the
		/// caller, but a failure on one fetched item only skips that item.
		/// </summary>
		public List<SPPrincipal> GetMembers(SPListItem item) {
			List<SPPrincipal> members = new List<SPPrincipal>();

			SecurityUtility.RunWithElevatedPrivileges(SiteID, WebID, ListID, delegate(SPList externalList) {
				string condition = string.Empty;

				// With EnableCondition false the condition stays empty even when Condition holds
				// text.
				if (EnableCondition)
					condition = Condition;

				SPListItemCollection items = ProjectGlobal.GetItemsFromExpression(item.ParentList, item, externalList, condition);

				if (items != null) {
					for (int i = 0, length = items.Count; i < length; i++) {
						try {
							SPListItem fetchedItem = items[i];

							// Members are appended in item order with no de-duplication, so a
							// principal named on two items appears twice.
							members.AddRange(ProjectGlobal.GetMembersFromUserFields(fetchedItem, UserFieldRecipientSetting));
						} catch (Exception) {
						}
					}
				}
			});

			return members;
		}

		public List<SPPrincipal> GetMembers(SPList list) {
			List<SPPrincipal> members = new List<SPPrincipal>();

			// This overload also absorbs failures of the elevated call itself and returns whatever
			// was collected before the failure, which may be an empty list.
			try {
				SecurityUtility.RunWithElevatedPrivileges(SiteID, WebID, ListID, delegate(SPList externalList) {
					string condition = string.Empty;

					if (EnableCondition)
						condition = Condition;

					// No current item is passed, so the expression is evaluated against the list
					// alone.
					SPListItemCollection items = ProjectGlobal.GetItemsFromExpression(list, null, externalList, condition);

					if (items != null) {
						for (int i = 0, length = items.Count; i < length; i++) {
							try {
								SPListItem fetchedItem = items[i];

								members.AddRange(ProjectGlobal.GetMembersFromUserFields(fetchedItem, UserFieldRecipientSetting));
							} catch (Exception) {
							}
						}
					}
				});
			} catch (Exception) {
			}

			return members;
		}

		#endregion

		#region Properties

		public Guid SiteID {
			get { return siteID; }
			set { siteID = value; }
		}

		public Guid WebID {
			get { return webID; }
			set { webID = value; }
		}

		public Guid ListID {
			get { return listID; }
			set { listID = value; }
		}

		public bool EnableCondition {
			get { return enableCondition; }
			set { enableCondition = value; }
		}

		public string Condition {
			get { return condition; }
			set { condition = value; }
		}

		public UserFieldRecipientSetting UserFieldRecipientSetting {
			get { return userFieldRecipientSetting; }
			set { userFieldRecipientSetting = value; }
		}

		#endregion

		#region Variable

		private Guid siteID = Guid.Empty;

		private Guid webID = Guid.Empty;

		private Guid listID = Guid.Empty;

		private bool enableCondition = false;

		private string condition = string.Empty;

		private UserFieldRecipientSetting userFieldRecipientSetting = new UserFieldRecipientSetting();

		#endregion
	}
}
