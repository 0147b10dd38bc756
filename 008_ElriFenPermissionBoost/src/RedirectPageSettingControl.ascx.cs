/*
 * Edits a RedirectPageSetting through a check box and four text boxes. SetData fills the controls
 * from a setting, and CollectData writes them back. OnPreRender sets the label captions from
 * resources and wires client script to the check box, both at page load and on each click.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

using ElriFen.Web;

namespace ElriFen.PermissionBoost {
	public partial class RedirectPageSettingControl : UserControl {
		public void InitializeControl() {

		}

		public void SetData(RedirectPageSetting redirectPageSetting) {
			EnableRedirectPageCheckBox.Checked = redirectPageSetting.EnableRedirectPage;
			ViewUnavailableMsgTextBox.Text = redirectPageSetting.ViewUnavailableMessage;
			AllViewUnavailableMsgTextBox.Text = redirectPageSetting.AllViewUnavailableMessage;
			NextViewButtonMsgTextBox.Text = redirectPageSetting.NextViewButtonMessage;
			HomePageButtonMsgTextBox.Text = redirectPageSetting.HomePageButtonMessage;
		}

		/// <summary>
		/// When the check box is cleared only the flag is written, so the four messages keep their
		/// previous values. The method always returns true.
		/// </summary>
		public bool  CollectData(RedirectPageSetting redirectPageSetting) {
			redirectPageSetting.EnableRedirectPage = EnableRedirectPageCheckBox.Checked;

			if (redirectPageSetting.EnableRedirectPage) {
				redirectPageSetting.ViewUnavailableMessage = ViewUnavailableMsgTextBox.Text;
				redirectPageSetting.AllViewUnavailableMessage = AllViewUnavailableMsgTextBox.Text;
				redirectPageSetting.NextViewButtonMessage = NextViewButtonMsgTextBox.Text;
				redirectPageSetting.HomePageButtonMessage = HomePageButtonMsgTextBox.Text;
			}

			return true;
		}

		/// <summary>
		/// Wiring happens here because the generated call embeds the controls' ClientIDs.
		/// </summary>
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);

			SetUIText();
			RegisterJavascript();
		}

		void SetUIText() {
			RedirectPageSettingLabel.Text = RedirectPageSettingControlRes.RedirectPageSettingLabel_Text;
			EnableRedirectPageCheckBox.Text = RedirectPageSettingControlRes.EnableRedirectPageCheckBox_Text;
			ViewUnavailableMsgLabel.Text = RedirectPageSettingControlRes.ViewUnavailableMsgLabel_Text;
			AllViewUnavailableMsgLabel.Text = RedirectPageSettingControlRes.AllViewUnavailableMsgLabel_Text;
			NextViewButtonMsgLabel.Text = RedirectPageSettingControlRes.NextViewButtonMsgLabel_Text;
			HomePageButtonMsgLabel.Text = RedirectPageSettingControlRes.HomePageButtonMsgLabel_Text;
		}

		private void RegisterJavascript() {
			Type type = this.GetType();
			string scriptKey = "RedirectPageSettingFormScript";
			string scriptUrlToRegister = "RedirectPageSettingForm.js";

			// The include is registered once per control type and key, so several instances on one
			// page load the file once. Its URL is passed through UrlUtility together with this
			// assembly.
			if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, scriptKey)) {
				scriptUrlToRegister = UrlUtility.MakeSuffixedJavascriptUrl(scriptUrlToRegister, Assembly.GetExecutingAssembly());
				Page.ClientScript.RegisterClientScriptInclude(type, scriptKey, scriptUrlToRegister);
			}

			string script = GetEnableRedirectPageSettingScript();

			// The startup script is keyed by its own text, which contains the ClientIDs. Each
			// instance therefore registers its own call, and a repeat for the same controls is
			// skipped.
			if (!Page.ClientScript.IsStartupScriptRegistered(type, script)) {
				Page.ClientScript.RegisterStartupScript(type, script, script, true);
			}

			// The same call runs at startup and on every click of the check box.
			EnableRedirectPageCheckBox.Attributes["onclick"] = script;
		}

		/// <summary>
		/// Produces a call such as BS_PU_EnableRedirectPageSetting('cb', 'a', 'b', 'c' ,'d'); with
		/// the check box ID first and the four text box IDs in the order of the setting's messages.
		/// </summary>
		private string GetEnableRedirectPageSettingScript() {
			return String.Format("BS_PU_EnableRedirectPageSetting('{0}', '{1}', '{2}', '{3}' ,'{4}');", EnableRedirectPageCheckBox.ClientID, ViewUnavailableMsgTextBox.ClientID, AllViewUnavailableMsgTextBox.ClientID, NextViewButtonMsgTextBox.ClientID, HomePageButtonMsgTextBox.ClientID);
		}
	}
}
