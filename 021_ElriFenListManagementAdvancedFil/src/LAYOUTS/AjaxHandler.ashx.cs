/*
 * Serves JSON for the current list. OnInit prepares a JSON response and stops early with Success
 * false when the context has no list or the license is invalid. Page_Load then dispatches on the
 * command parameter. Only saveConfig is handled: it stores the posted configuration for the
 * current user and returns fresh choice options and content types.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;

using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.Core.License;
using LicenseManager = ElriFen.ListManagement.Core.License.LicenseManager;
using ElriFen.ListManagement.AdvancedFilter.BL;
using ElriFen.ListManagement.AdvancedFilter.Model;


namespace ElriFen.ListManagement.AdvancedFilter.LAYOUTS
{
	public class AjaxHandler : UnsecuredLayoutsPageBase
	{
		#region Fields
		JavaScriptSerializer serializer;
		string currentUserLoginName;
		FilterSystem filter;
		#endregion

		protected override bool AllowAnonymousAccess
		{
			get { return true; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Retrieve active user login name
			if (SPContext.Current.Web.CurrentUser != null)
			{
				currentUserLoginName = SPContext.Current.Web.CurrentUser.LoginName;
			}

			// Clear the response stream
			Response.Clear();

			// Format response as JSON
			Response.ContentType = "application/json";

			serializer = new JavaScriptSerializer();

			var licenseUtility = ProjectGlobal.LicenseUtility;
			// check license and list
			if (SPContext.Current.List == null || !licenseUtility.LicenseValid)
			{
				// The message is empty when the license is valid and only the list is missing.
				Response.Write(serializer.Serialize(new
				{
					Success = false,
					Message = licenseUtility.LicenseValid ? string.Empty : LicenseManager.InvalidMessage
				}));

				Response.End();
			}

			filter = new FilterSystem(SPContext.Current.List, SPContext.Current.Web.CurrentUser);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			string config = Request["serializedString"];
			string command = Request["command"];
			object jsonRet = null;
			// Unknown or missing commands leave jsonRet null, so the response ends with no body.
			switch (command)
			{
				case "saveConfig":
					try
					{
						var data = SaveConfigure(config);
						jsonRet = new { success = true, data = data };
					}
					catch (Exception ex)
					{
						// Failures reach the client as success false with the exception message
						// instead of propagating.
						jsonRet = new { success = false, message = ex.Message };
					}
					break;
			}

			if (jsonRet != null)
			{
				string output = serializer.Serialize(jsonRet);
				Response.Write(output);
			}

			Response.End();
		}

		private object SaveConfigure(string configureString)
		{
			FilterConfiguration configuration = serializer.Deserialize<FilterConfiguration>(configureString);

			// An existing setting keeps its other members; only Configuration is replaced.
			var setting = SettingHelper.Load(SPContext.Current.List, currentUserLoginName) ?? new FilterSetting();
			setting.Configuration = configuration;
			SettingHelper.Save(SPContext.Current.List, setting, currentUserLoginName);
			// filter has not read its setting yet in this request, so these option lists come from
			// the configuration just saved.
			return new { choicValues = filter.GetAllChoiceOptions(), contentTypes = filter.GetAllContentTypes() };
		}
	}
}
