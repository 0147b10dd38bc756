/*
 * Association settings page for item permissions. At init it fills the main permission control
 * from the association data. On OK it collects the input back, updates the item permission event
 * data kept on external lists, saves and redirects. External-list tracking compares the lists
 * recorded at the last save with those the new settings reference: this list is registered on
 * newly referenced lists and deregistered from lists no longer referenced. Title, button texts and
 * breadcrumb are filled at prerender.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Microsoft.SharePoint.Workflow;

using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Security.Principal;
using System.Security.Permissions;
using ElriFen.Util;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Workflow.ComponentModel.Serialization;
using System.Linq.Expressions;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using ElriFen.Util.Xml;
using ElriFen.Web.UI;
using ElriFen.Common.UI;


namespace ElriFen.PermissionBoost {
	public class PermissionMainForm : PermissionWorkflowAssociationForm {

		protected Label PageTitleInAreaLabel;

		protected Label OKButtonTopLabel;
		protected Button OKButtonTop;

		protected Button CancelButtonTop;

		protected Label OKButtonLabel;
		protected Button OKButton;

		protected Button CancelButton;

		protected PermissionMainControl PermissionMainControl;
		protected SiteNavigatorControl NavigatorControl;


		public static readonly string PageName = "PermissionMainForm.aspx";
		public override string FormName {
			get { return PageName; }
		}

		public override PermissionSettingType PermissionSettingType {
			get { return PermissionSettingType.ItemPermission; }
		}

		protected string pageTitle = string.Empty;
		protected string pageDescription = string.Empty;
		protected Panel DisplayContentPanel;

		/// <summary>
		/// The event data is updated before SubmitWithoutRedirect, so the refreshed
		/// LastExternalLists is saved with the association. The page goes to the apply form only
		/// when the association is enabled, its item permission part is enabled and the assign
		/// checkbox exists and is checked. Otherwise it returns to the workflow settings of this
		/// list.
		/// </summary>
		protected void OKButton_Click(object sender, System.EventArgs e) {
			this.PermissionMainControl.CollectData(this.AssociationData);
			if (this.AssociationData.Enabled) {
				this.AssociationData.EnsureUser(this.Web);
			}
			this.RegisterPermissionBoostTimerData(this.AssociationData);
			this.SubmitWithoutRedirect();

			if (this.AssociationData.Enabled) {
				if (this.AssociationData.ContainEnabledPermissionPart(PermissionSettingType.ItemPermission)) {
					if (this.PermissionMainControl.AssignPermissionCheckBox != null) {
						if (this.PermissionMainControl.AssignPermissionCheckBox.Checked) {
							this.Redirect(PermissionApplyForm.PAGE_NAME);
							return;
						}
					}
				}
			}
			// Resolved relative to the layouts folder, with the URL checked before redirecting.
			SPUtility.Redirect(string.Format("WrkSetng.aspx?List={0}", this.listId), SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current, string.Empty);
		}

		protected void CancelButton_Click(object sender, System.EventArgs e) {
			this.Cancel();
		}

		#region OnInit()
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// The control is set up and filled at init, before the load phase, so its child
			// controls exist when postback data arrives for OKButton_Click to collect.
			this.PermissionMainControl.InitializeControl(this, this.licenseUtil);
			this.PermissionMainControl.SetData(this.AssociationData, this.workflowAssociationName, this.DisplayContentPanel);
		}
		#endregion

		#region OnPreRender()
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			this.SetUIText();
			this.RegisterJavascript();
			this.FillPageNavigator();
		}
		#endregion

		#region FillPageNavigator()
		/// <summary>
		/// Breadcrumb order: the list, its settings page, then this page without a link.
		/// </summary>
		private void FillPageNavigator() {
			this.NavigatorControl.AppendListNavigatorItem(this.list);
			this.NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText, ProjectGlobal.GetListSettingPageUrl(this.list));
			this.NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.PageNavigatorText, string.Empty);
		}
		#endregion

		#region SetUIText()
		private void SetUIText() {
			this.pageTitle = PermissionMainFormRes.PageTitle;
			this.pageDescription = string.Format(PermissionMainFormRes.PageDescription, this.workflowAssociationName);

			// The list title is HTML-encoded before it goes into the format; the view URL is
			// inserted as is.
			this.PageTitleInAreaLabel.Text = string.Format(PermissionMainFormRes.PageTitleInArea, this.list.DefaultViewUrl, SPHttpUtility.HtmlEncode(this.list.Title));

			this.OKButtonLabel.Text = PermissionMainFormRes.OKButtonLabelText;
			this.OKButton.Text = PermissionMainFormRes.OKButtonText;
			this.CancelButton.Text = PermissionMainFormRes.CancelButtonText;

			this.OKButtonTopLabel.Text = PermissionMainFormRes.OKButtonLabelText;
			this.OKButtonTop.Text = PermissionMainFormRes.OKButtonText;
			this.CancelButtonTop.Text = PermissionMainFormRes.CancelButtonText;
		}
		#endregion

		#region RegisterJavascript()
		private void RegisterJavascript() {
		}
		#endregion

		#region RegisterPermissionBoostTimerData()
		/// <summary>
		/// Example: last save referenced lists {A, B} and the settings now reference {B, C}. When
		/// enabled, pairs for B and C are ensured (B is already present and skipped) and A is
		/// deregistered. When disabled only A is deregistered, because removal skips every list
		/// still in the current set. Either way the current set becomes the new LastExternalLists.
		/// </summary>
		private void RegisterPermissionBoostTimerData(PermissionSetting permissionSetting) {
			string siteUrl = this.Site.Url;
			ListInfo currentListInfo = new ListInfo(this.Site.Url, this.Web.ID, this.List.ID);

			List<ListInfo> lastExternalInfos = permissionSetting.LastExternalLists;
			List<ListInfo> currentExternalInfos = permissionSetting.GetAllExternalListInfos(siteUrl);
			if (permissionSetting.Enabled) {
				PermissionMainForm.AddExternalItemPermissionEventData(this.Site, currentListInfo, currentExternalInfos);
				PermissionMainForm.RemoveObsoleteItemPermissionData(this.Site, currentListInfo, lastExternalInfos, currentExternalInfos);
			} else {
				PermissionMainForm.RemoveObsoleteItemPermissionData(this.Site, currentListInfo, lastExternalInfos, currentExternalInfos);
			}

			//Update the data for last time settings
			permissionSetting.LastExternalLists = currentExternalInfos;
		}

		/// <summary>
		/// For each list referenced last time but not now, the pair (this list, that list) is
		/// removed from that list's stored data. If no pairs remain, the data is removed and the
		/// event handler deleted. A list that never recorded the pair is left unchanged.
		/// </summary>
		private static void RemoveObsoleteItemPermissionData(SPSite site, ListInfo currentListInfo, List<ListInfo> lastExternalInfos, List<ListInfo> currentExternalInfos) {
			foreach (ListInfo lastExternalInfo in lastExternalInfos) {
				if (!currentExternalInfos.Contains(lastExternalInfo)) {
					SPList externalList = lastExternalInfo.GetListFromSite(site);
					UpdatedListData updatedListData = new UpdatedListData(currentListInfo, lastExternalInfo);

					List<UpdatedListData> updatedListDatas = ItemPermissionEventHandler.GetUpdatedListData(externalList);
					if (updatedListDatas.Contains(updatedListData)) {
						updatedListDatas.Remove(updatedListData);
						if (updatedListDatas.Count > 0) {
							ItemPermissionEventHandler.SetUpdatedListData(externalList, updatedListDatas);
						} else {
							ItemPermissionEventHandler.RemoveUpdatedListData(externalList);
							ItemPermissionEventHandler.DeleteEventHandler(externalList);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the pair (this list, external list) where it is missing, saves it and ensures the
		/// event handler; lists that already hold the pair are not touched.
		/// </summary>
		private static void AddExternalItemPermissionEventData(SPSite site, ListInfo currentListInfo, List<ListInfo> currentExternalInfos) {
			foreach (ListInfo currentExternalInfo in currentExternalInfos) {
				SPList externalList = currentExternalInfo.GetListFromSite(site);
				UpdatedListData updatedListData = new UpdatedListData(currentListInfo, currentExternalInfo);

				List<UpdatedListData> updatedListDatas = ItemPermissionEventHandler.GetUpdatedListData(externalList);
				if (!updatedListDatas.Contains(updatedListData)) {
					updatedListDatas.Add(updatedListData);
					ItemPermissionEventHandler.SetUpdatedListData(externalList, updatedListDatas);
					ItemPermissionEventHandler.EnsureEventHandler(externalList);
				}
			}
		}
		#endregion
	}
}
