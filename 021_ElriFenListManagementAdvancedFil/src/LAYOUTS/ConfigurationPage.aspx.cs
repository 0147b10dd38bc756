/*
 * Renders a SharePoint layouts page for configuring the advanced filter of the current list: which
 * columns it offers and in what order, whether all or any match rules must hold, and whether the
 * filter panel status is remembered. OnInit labels the controls, builds the filter system for the
 * current list and user, and loads that user's saved setting. Page_Load binds the column repeater
 * and restores the saved choices. OnPreRender emits the saved configuration and client validation
 * messages as JavaScript. The setting loaded in OnInit is the state all later steps read.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;

using ElriFen.ListManagement.AdvancedFilter.BL;
using ElriFen.ListManagement.AdvancedFilter.Model;
using ElriFen.Web.Json;
using Res = ElriFen.ListManagement.AdvancedFilter.Resource;

namespace ElriFen.ListManagement.AdvancedFilter.LAYOUTS
{

	public class ConfigurationPage : UnsecuredLayoutsPageBase
	{

		#region UI Control

		protected global::System.Web.UI.UserControl CriteriaSettingSection;
		protected global::System.Web.UI.UserControl CriteriaSettingControl;
		protected global::System.Web.UI.WebControls.Repeater ColumnSettingRpt;
		protected global::System.Web.UI.UserControl MatchRulesSection;
		protected global::System.Web.UI.UserControl MatchRulesControl;
		protected global::System.Web.UI.WebControls.DropDownList MatchTypeDDL;
		protected global::System.Web.UI.UserControl FilterPanelSection;
		protected global::System.Web.UI.UserControl FilterPanelControl;
		protected global::System.Web.UI.WebControls.CheckBox RememberStatusCbx;
		protected global::System.Web.UI.WebControls.Button ButtonSave;
		protected global::System.Web.UI.WebControls.Button ButtonCancel;
		protected global::Microsoft.SharePoint.WebControls.EncodedLiteral PageTitleTxt;

		#endregion

		#region fields
		FilterSystem filterSys;
		/// <summary>
		/// Null when nothing is stored for this list and user; every reader checks for that before
		/// use.
		/// </summary>
		FilterSetting setting;
		#endregion

		#region overrides

		protected override bool AllowAnonymousAccess
		{
			get { return true; }
		}

		/// <summary>
		/// Reads the repeater's data source, so it is zero until BindColumnSettings has run in
		/// Page_Load.
		/// </summary>
		public int FilterdColumnsCount
		{
			get
			{
				int count = 0;
				if (ColumnSettingRpt.DataSource != null)
				{
					count = (ColumnSettingRpt.DataSource as List<ColumnSetting>).Count;
				}
				return count;
			}
		}
		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// With an invalid license the page still renders, but Save is disabled and its client
			// click script is cleared.
			if (!ProjectGlobal.LicenseUtility.LicenseValid)
			{
				ButtonSave.Enabled = false;
				ButtonSave.OnClientClick = string.Empty;
			}
			SetUI();

			filterSys = new FilterSystem(SPContext.Current.List, SPContext.Current.Web.CurrentUser);
			// An anonymous request has no current user, so the setting is loaded with an empty
			// login name.
			string loginName = string.Empty;

			if (SPContext.Current.Web.CurrentUser != null)
			{
				loginName = SPContext.Current.Web.CurrentUser.LoginName;
			}
			setting = SettingHelper.Load(SPContext.Current.List, loginName);

		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Bind column setting
			BindColumnSettings();
			if (setting != null && setting.Configuration != null)
			{
				RememberStatusCbx.Checked = setting.Configuration.RememberFilterPanelStatus;
				// This works only because SetUI, called in OnInit, has already added the All and
				// Any items whose values match the enum names.
				MatchTypeDDL.SelectedValue = setting.Configuration.MatchType.ToString();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			//serialize config
			string configuration = string.Empty;
			if (setting != null)
			{
				JavaScriptSerializer serializer = new JavaScriptSerializer();
				configuration = serializer.Serialize(setting.Configuration);
			}
			else
			{
				// An empty object keeps the emitted script valid when no setting exists.
				configuration = "{}";
			}
			string script = string.Format("ElriFen.ListManagement.AdvancedFilter.Configuration= {0};", configuration);
			ClientScript.RegisterClientScriptBlock(this.GetType(), "configuration", script, true);

			Dictionary<string,string> res = new Dictionary<string,string>();
			res.Add("ColumnsRequired", Res.SPBClassifierAdvancedFilterUIRes.ColumnsRequired);
			res.Add("DisplayNameRequired", Res.SPBClassifierAdvancedFilterUIRes.DisplayNameRequired);
			// Supplies localized messages to the client script under the keys ColumnsRequired and
			// DisplayNameRequired.
			script = string.Format( "ElriFen.ListManagement.AdvancedFilter.resources= {0};",res.ToJson());
			ClientScript.RegisterClientScriptBlock(this.GetType(), "resources", script, true);
		}

		/// <summary>
		/// Orders the available columns by their saved positions. Columns that are not in the saved
		/// setting go after the saved ones, in the order they were discovered.
		/// </summary>
		private void BindColumnSettings()
		{
			List<ColumnSetting> availableFields = filterSys.FilterColumns();
			if (setting != null && setting.Configuration != null)
			{
				var savedCols = setting.Configuration.Columns;
				// Get max sequence;
				int maxSeq = savedCols.Count;

				foreach (var col in availableFields)
				{
					ColumnSetting theColSetting = savedCols.Find(st => st.InternalName == col.InternalName);
					if (theColSetting != null)
					{
						col.Position = theColSetting.Position;
					}
					else
					{
						// Numbering starts after the saved column count. For example, with 3 saved
						// columns, two new ones get positions 4 and 5.
						col.Position = ++maxSeq;
					}
				}
				// The comparison subtracts positions, so lower positions come first.
				availableFields.Sort((ColumnSetting a, ColumnSetting b) => { return a.Position - b.Position; });
			}
			ColumnSettingRpt.DataSource = availableFields;
			ColumnSettingRpt.DataBind();
		}

		/// <summary>
		/// Must run before Page_Load, because MatchTypeDDL needs its items in place before a saved
		/// value can be selected.
		/// </summary>
		void SetUI()
		{
			PageTitleTxt.Text = Res.SPBClassifierAdvancedFilterUIRes.ConfiguePageTitle;
			(MatchRulesSection as Microsoft.SharePoint.WebControls.InputFormSection).Title = Res.SPBClassifierAdvancedFilterUIRes.MatchRulesTitle;
			(MatchRulesSection as Microsoft.SharePoint.WebControls.InputFormSection).Description = Res.SPBClassifierAdvancedFilterUIRes.MatchRulesDescription;
			(FilterPanelSection as Microsoft.SharePoint.WebControls.InputFormSection).Title = Res.SPBClassifierAdvancedFilterUIRes.FilterPanelStatusTitle;
			(FilterPanelSection as Microsoft.SharePoint.WebControls.InputFormSection).Description = Res.SPBClassifierAdvancedFilterUIRes.FilterPanelStatusDescription;

			RememberStatusCbx.Text = Res.SPBClassifierAdvancedFilterUIRes.RememberFilterPanelStatus;

			MatchTypeDDL.Items.Add(new System.Web.UI.WebControls.ListItem(Res.SPBClassifierAdvancedFilterUIRes.MatchRulesAll, MatchTypes.All.ToString()));
			MatchTypeDDL.Items.Add(new System.Web.UI.WebControls.ListItem(Res.SPBClassifierAdvancedFilterUIRes.MatchRulesAny, MatchTypes.Any.ToString()));

			ButtonSave.Text = Res.SPBClassifierAdvancedFilterUIRes.SaveButton;
			ButtonCancel.Text = Res.SPBClassifierAdvancedFilterUIRes.CancelButton;
		}
	}
}
