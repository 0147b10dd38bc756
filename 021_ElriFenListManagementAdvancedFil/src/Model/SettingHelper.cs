/*
 * Persists filter settings per user in the list's root folder property bag. All users' settings
 * live in one XML-serialized dictionary keyed by login name, and anonymous or unnamed users share
 * one key. Reads and writes both run with system account privileges. Save reads the whole
 * dictionary, replaces only that user's entry and writes everything back.
 */
using ElriFen.Core.Collection;
using ElriFen.Core.Xml;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Security;

namespace ElriFen.ListManagement.AdvancedFilter.Model
{
	public class SettingHelper
	{
		/// <summary>
		/// Property bag key under which the serialized dictionary is stored.
		/// </summary>
		static string SettingKey = "SPB_Classifier_AdvancedFilter_Setting";
		/// <summary>
		/// Store the user name if user is anonymous
		/// </summary>
		static string AnonymousUserName = "__AnonymousUser";

		public SettingHelper() { }

		/// <summary>
		/// Save settings
		/// </summary>
		/// <param name="list">List to save settings for</param>
		/// <param name="setting">Filter setting</param>
		/// <param name="userLoginName">User login name,if anonymous then pass null</param>
		public static void Save(SPList list, FilterSetting setting, string userLoginName)
		{
			if (setting == null)
				return;
			SecurityUtility.RunWithSystemAccountPrivileges(list, spList =>
			{
				if (string.IsNullOrEmpty(userLoginName))
				{
					userLoginName = AnonymousUserName;
				}
				//save settings against every user
				spList.ParentWeb.AllowUnsafeUpdates = true;
				var data = LoadFilterSettings(spList) ?? new SerializableDictionary<string, FilterSetting>();
				// An existing entry for the same login name is overwritten.
				data[userLoginName] = setting;
				SaveFilterSettings(spList, data);
				spList.ParentWeb.AllowUnsafeUpdates = false;
			});
		}

		/// <summary>
		///  Retrive settings
		/// </summary>
		/// <param name="list">List to retrive settings from</param>
		/// <param name="userLoginName">User login name,if anonymous then pass null</param>
		/// <returns></returns>
		public static FilterSetting Load(SPList list, string userLoginName)
		{
			FilterSetting setting = null;

			if (string.IsNullOrEmpty(userLoginName))
			{
				userLoginName = AnonymousUserName;
			}
			SecurityUtility.RunWithSystemAccountPrivileges(list, spList =>
			{
				var data = LoadFilterSettings(spList);
				// The setting stays null when nothing is stored or the user has no entry.
				if (data != null && data.ContainsKey(userLoginName))
				{
					setting = data[userLoginName];
				}
			});

			return setting;
		}

		/// <summary>
		/// Load Settings, read from xml string an SPList saved
		/// </summary>
		/// <param name="list">SPList to load from</param>
		/// <returns></returns>
		private static SerializableDictionary<string, FilterSetting> LoadFilterSettings(SPList list)
		{
			SerializableDictionary<string, FilterSetting> settings = null;
			if (list.RootFolder.Properties.ContainsKey(SettingKey))
			{
				string settingsString = list.RootFolder.Properties[SettingKey] as string;
				// A missing or empty property yields null, which Save replaces with a new
				// dictionary.
				if (!string.IsNullOrEmpty(settingsString))
				{
					settings = XmlSerializerT.Deserialize<SerializableDictionary<string, FilterSetting>>(settingsString);
				}
			}
			return settings;
		}

		/// <summary>
		/// Save settings to SPList
		/// </summary>
		/// <param name="list">SPList to be saved</param>
		/// <param name="settings">Settings to save</param>
		private static void SaveFilterSettings(SPList list, SerializableDictionary<string, FilterSetting> settings)
		{
			if (settings == null)
				return;
			string strSettings = XmlSerializerT.Serialize(settings);
			list.RootFolder.Properties[SettingKey] = strSettings;
			// The property change is persisted only by updating the root folder.
			list.RootFolder.Update();
		}
	}
}
