/*
 * Holds the redirect page options kept in a view permission setting: whether the redirect page is
 * enabled, and the four texts that page shows. Each text starts from a resource default, so an
 * instance that has never been edited already carries usable captions.
 */
using System;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost {
	[Serializable]
	public class RedirectPageSetting {
		public bool EnableRedirectPage {
			get { return enableRedirectPage; }
			set { enableRedirectPage = value; }
		}

		public string ViewUnavailableMessage {
			get { return viewUnavailableMessage; }
			set { viewUnavailableMessage = value; }
		}

		public string AllViewUnavailableMessage {
			get { return allViewUnavailableMessage; }
			set { allViewUnavailableMessage = value; }
		}

		public string NextViewButtonMessage {
			get { return nextViewButtonMessage; }
			set { nextViewButtonMessage = value; }
		}

		public string HomePageButtonMessage {
			get { return homePageButtonMessage; }
			set { homePageButtonMessage = value; }
		}

		#region Variable

		/// <summary>
		/// Redirect is off until it is explicitly enabled.
		/// </summary>
		private bool enableRedirectPage = false;

		/// <summary>
		/// The defaults are read when an instance is constructed, in the resource culture or, when
		/// none is set, the current UI culture, so their language follows the thread that creates
		/// the object.
		/// </summary>
		private string viewUnavailableMessage = RedirectPageSettingFormRes.ViewUnavailableMessage_DefaultText;

		private string allViewUnavailableMessage = RedirectPageSettingFormRes.AllViewUnavailableMessage_DefaultText;

		private string nextViewButtonMessage = RedirectPageSettingFormRes.NextViewButtonMessage_DefaultText;

		private string homePageButtonMessage = RedirectPageSettingFormRes.HomePageButtonMessage_DefaultText;

		#endregion

		#region Constructor

		public RedirectPageSetting() {

		}

		#endregion
	}
}
