using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{

	/// <summary>
	/// This utilityclass hanldes funktions concenring item's on thes server and client ,
	/// like updating -  </summary>
	public static class ItemUtility
	{
		#region Vars

		private static readonly string PAGEURL = "/_layouts/listform.aspx";

		private static readonly string PageTypeKey = "PageType";

		private static readonly string ListIdKey = "ListId";

		private static readonly string ContentTypeIdKey = "ContentTypeId";

		private static readonly string RootFolderKey = "RootFolder";

		private static readonly string IDKey = "ID";

		#endregion

		#region Static Functions

		/// <summary>
		/// Generates a a response-url that responds to the "Alert me on item" & "Alert me on group" SharePoint function.
		/// </summary>
		/// <param name="web"></param>
		/// <param name="listID">Id of the list that generated the event.</param>
		/// <param name="itemID">Id of the item that generated the event.</param>
		/// <returns>URL</returns>
		public static string MakeAlertMeUrl(SPWeb web, Guid listID, int itemID)
		{
			// This returns a JavaScript call expression, not a navigable URL. The ids are placed
			// inside single-quoted script text as given.
			string url = string.Format("NavigateToSubNewAspxV4(event, '{0}', 'List={1}&ID={2}')", 
			                           web.Url, listID.ToString(), itemID.ToString());
			return url;
		}


		/// <summary>
		/// Generates new item page URL.
		/// </summary>
		/// <param name="web">Current web.</param>
		/// <param name="listID">Current lists GUID.</param>
		/// <param name="rootFolder">Root folder of the list.</param>
		/// <returns>New item page URL.</returns>
		public static string MakeNewItemUrl(SPWeb web, Guid listID, string rootFolder)
		{
			// An empty content type id leaves ContentTypeId out of the URL.
			return ItemUtility.MakeNewItemUrl(web, listID, rootFolder, string.Empty);
		}

		/// <summary>
		/// Generates new item page URL.
		/// </summary>
		/// <param name="web">Current web.</param>
		/// <param name="listID">Current lists GUID.</param>
		/// <param name="rootFolder">Root folder of the list.</param>
		/// <param name="contentTypeId">Content type ID. If it is an empty string or null, the param will be ignored.</param>
		/// <returns>New item page URL.</returns>
		public static string MakeNewItemUrl(SPWeb web, Guid listID, string rootFolder, string contentTypeId)
		{
			// "-1" is only a placeholder: MakeUrl appends an ID only for edit and display forms,
			// so the new-form URL has none. When web is null, the script receives an empty string.
			return string.Format("javascript:NewItem2(event, '{0}');return false;", ItemUtility.MakeUrl(web, listID, rootFolder, "-1", contentTypeId, PAGETYPE.PAGE_NEWFORM));
		}

		

		/// <summary>
		/// Generates view item page URL.
		/// </summary>
		/// <param name="web">Current web.</param>
		/// <param name="listID">Current lists GUID.</param>
		/// <param name="rootFolder">Root folder of the list.</param>
		/// <param name="itemID">Item ID.</param>
		/// <param name="contentTypeId">Content type ID. If it is an empty string or null, the param will be ignored.</param>
		/// <returns>View item page URL.</returns>
		public static string MakeViewItemUrl(SPWeb web, Guid listID, string rootFolder, string itemID, string contentTypeId)
		{
			return ItemUtility.MakeUrl(web, listID, rootFolder, itemID, contentTypeId, PAGETYPE.PAGE_DISPLAYFORM);
		}

		/// <summary>
		/// Generates edit item page URL.
		/// </summary>
		/// <param name="web">Current web.</param>
		/// <param name="listID">Current lists GUID.</param>
		/// <param name="rootFolder">Root folder of the list.</param>
		/// <param name="itemID">Item ID.</param>
		/// <param name="contentTypeId">Content type ID. If it is an empty string or null, the param will be ignored.</param>
		/// <returns>Edit item page URL.</returns>
		public static string MakeEditItemUrl(SPWeb web, Guid listID, string rootFolder, string itemID, string contentTypeId)
		{
			return string.Format("javascript:EditItem2(event, '{0}');", ItemUtility.MakeUrl(web, listID, rootFolder, itemID, contentTypeId, PAGETYPE.PAGE_EDITFORM));
		}

		/// <summary>
		/// Save item property.
		/// </summary>
		/// <param name="item">The item whose property editting to.</param>
		/// <param name="key">Property key.</param>
		/// <param name="value">Property value.</param>
		public static void SaveItemProperty(SPListItem item, string key, string value)
		{
			SecurityUtility.CodeToRunElevatedWithItem code =
				new SecurityUtility.CodeToRunElevatedWithItem(
					delegate(SPListItem delegateItem)
					{
						// AllowUnsafeUpdates lets the save run during a GET request. Changes go
						// through delegateItem, the item handed to the delegate, not through the
						// outer item.
						delegateItem.Web.AllowUnsafeUpdates = true;
						delegateItem.Properties[key] = value;
						// SystemUpdate(false) saves without changing Modified or Modified By and
						// without creating a new version.
						delegateItem.SystemUpdate(false);
					}
				);

			SecurityUtility.RunWithElevatedPrivileges(item, code);
		}

		/// <summary>
		/// Remove an item property.
		/// </summary>
		/// <param name="item">The item whose property editting to.</param>
		/// <param name="key">Property key.</param>
		public static void RemoveItemProperty(SPListItem item, string key)
		{
			SecurityUtility.CodeToRunElevatedWithItem code =
				new SecurityUtility.CodeToRunElevatedWithItem(
					delegate(SPListItem delegateItem)
					{
						delegateItem.Web.AllowUnsafeUpdates = true;
						// The key is stored as null and saved the same way as in SaveItemProperty,
						// without touching modification data or versions.
						delegateItem.Properties[key] = null;
						delegateItem.SystemUpdate(false);
					}
				);

			SecurityUtility.RunWithElevatedPrivileges(item, code);
		}

		#endregion

        #region Helpers

		/// <summary>
		/// Makes the url used for the different item form pages.
		/// </summary>
		/// <param name="web">Current web.</param>
		/// <param name="listID">Current lists GUID.</param>
		/// <param name="rootFolder">Root folder of the list.</param>
		/// <param name="itemID">Item ID.</param>
		/// <param name="contentTypeId">Content type ID. If it is an empty string or null, the param will be ignored.</param>
		/// <param name="pageType">See SharePoint.PAGETYPE</param>
		/// <returns></returns>
		private static string MakeUrl(SPWeb web, Guid listID, string rootFolder, string itemID, string contentTypeId, PAGETYPE pageType)
		{
			StringBuilder url = new StringBuilder();
            
            // With a null web the result is an empty string, not a relative URL.
            if (web != null)
            {
                url.Append(web.Url);
                url.Append(PAGEURL);

                // The parameter order is fixed: PageType, ListId, optional ContentTypeId, optional
                // RootFolder, then ID. Example:
                // "{web.Url}/_layouts/listform.aspx?PageType={n}&ListId={guid}&RootFolder={folder}&ID=5".
                // Values are appended as given, without URL encoding.
                url.Append(string.Format("?{0}={1}", PageTypeKey, (int)pageType));
                url.Append(string.Format("&{0}={1}", ListIdKey, listID.ToString()));

                if (!string.IsNullOrEmpty(contentTypeId))
                    url.Append(string.Format("&{0}={1}", ContentTypeIdKey, contentTypeId));

                if (!string.IsNullOrEmpty(rootFolder))
                    url.Append(string.Format("&{0}={1}", RootFolderKey, rootFolder));
                
				// Only edit and display forms carry an item ID. The new form gets none.
				if (pageType==PAGETYPE.PAGE_EDITFORM || pageType == PAGETYPE.PAGE_DISPLAYFORM)
                        url.Append(string.Format("&{0}={1}", IDKey, itemID));
            }
           
			return url.ToString();
		}

		#endregion

	}
}
