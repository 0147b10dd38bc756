/*
 * Edits the variables of one workflow through a form. Page_Load checks the "variableName" query
 * value to decide whether an existing variable is being edited, and on the first request copies
 * that variable's stored values into the controls. On submit, btnOK_Click checks the value entered
 * for the chosen type, getVariable copies the controls back into a Variable, IsValidVariableName
 * enforces the name pattern and uniqueness, and the whole list is saved through the helper. The
 * isNew flag set in Page_Load drives SetControlVisibility, and RegisterScript sends the same name
 * pattern to the browser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Designer;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
	public partial class AddVariable : PageBase
	{
		/// <summary>
		/// Keys looked up in the core resource manager for the messages and radio button labels
		/// shown on this page.
		/// </summary>
		private class ResourceKey
		{
			public static readonly string VariableNameExists = "AddVariable_Message_NameExists";
			public static readonly string VariableNameError = "AddVariable_Message_VariableNameError";

			public static readonly string SingleLineOfText = "AddVariable_RadioButton_SingleLineOfText";
			public static readonly string Integer = "AddVariable_RadioButton_Integer";
			public static readonly string PersonOrGroup = "AddVariable_RadioButton_PersonOrGroup";
			public static readonly string Number = "AddVariable_RadioButton_Number";
			public static readonly string DateAndTime = "AddVariable_RadioButton_DateAndTime";
			public static readonly string ListItemID = "AddVariable_RadioButton_ListItemID";
			public static readonly string Boolean= "AddVariable_RadioButton_Boolean";
			public static readonly string MultipleLineOfText = "AddVariable_RadioButton_MultipleLineOfText";
        }

		#region Fields

		/// <summary>
		/// Built in each Page_Load; used to read and save the workflow's variables and to supply
		/// the workflow and list IDs.
		/// </summary>
		private ConfigPageHelper helper;
		/// <summary>
		/// Holds the name from the query string in edit mode and stays empty when adding, which
		/// btnOK_Click uses to choose between updating a variable and appending a new one.
		/// </summary>
		private string requestVariableName = "";
		/// <summary>
		/// Matches one or more characters, none of them ! @ # $ % ^ &amp; * \ / + - = ~ ` ' " or |.
		/// For example "Total Cost" matches, while "a+b" and an empty name do not.
		/// </summary>
		private readonly string regVariableName = @"^[^!@#\$%\^&\*\\\/\+\-=~`\'\""|]+$";
		/// <summary>
		/// Cleared in Page_Load when a variable name is passed; SetControlVisibility reads it to
		/// show Delete and to lock the type choice.
		/// </summary>
		bool isNew = true;

		#endregion

		#region Page Event

		protected void Page_Load( object sender, EventArgs e )
		{
			helper = new ConfigPageHelper( this );
			AddClintEvent();

			if ( !string.IsNullOrEmpty( Request.QueryString[ "variableName" ] ) )
			{
				isNew = false;

				requestVariableName = Request.QueryString[ "variableName" ].ToString();
				// Controls are filled only on the first request, so values the user posts back are
				// not overwritten before btnOK_Click reads them.
				if ( !IsPostBack )
				{
					InitContentValue( requestVariableName );
				}

				// Both values are encoded as script string literals because they are placed inside
				// quotes in the client handler.
				btnDelete.Attributes[ "onclick" ] = string.Format( "DeleteVariable('{0}','{1}');" ,
					Microsoft.SharePoint.Utilities.SPHttpUtility.EcmaScriptStringLiteralEncode( Convert.ToString( helper.WorkflowID ) ) ,
					Microsoft.SharePoint.Utilities.SPHttpUtility.EcmaScriptStringLiteralEncode( requestVariableName ) );
			}
		}

		protected override void RegisterScript()
		{
			base.RegisterScript();
			// The pattern is emitted as a script regular expression literal, so the browser checks
			// names with the same rule as IsValidVariableName.
			string script = string.Format( "var regVariableName=/{0}/;var listID='{1}';" , regVariableName ,
				Microsoft.SharePoint.Utilities.SPHttpUtility.EcmaScriptStringLiteralEncode( Convert.ToString( helper.ListID ) ) );
			Page.ClientScript.RegisterClientScriptBlock( GetType() , "variabledefine" , script , true );
		}

		protected override void SetControlVisibility()
		{
			base.SetControlVisibility();
			btnDelete.Visible = ! isNew;
			rblType.Enabled = isNew;
		}

		protected override void SetPageResource()
		{
			base.SetPageResource();

			// radio buttons.
			rblType.Items[ 0 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.SingleLineOfText );
			// Labels are assigned by position, so the item order in the markup must match these
			// indexes or the options get the wrong labels.
			rblType.Items[ 1 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.MultipleLineOfText );
			rblType.Items[ 2 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.Integer );
			rblType.Items[ 3 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.Number );
			rblType.Items[ 4 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.DateAndTime );
			rblType.Items[ 5 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.PersonOrGroup );
			rblType.Items[ 6 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.Boolean );
			rblType.Items[ 7 ].Text = ProjectGlobal.ResourceManager.Core.GetText( ResourceKey.ListItemID );
		}

		#endregion

		#region Private Method

		/// <summary>
		/// Add cilent event.
		/// </summary>
		protected void AddClintEvent()
		{
			// Every type option and every date option calls a client handler on click, so the
			// matching panel or default date changes without a postback.
			for ( int index = 0 ; index < rblType.Items.Count ; index++ )
			{
				rblType.Items[ index ].Attributes.Add( "onclick" , "ChangePanel(this)" );
			}

			for ( int index = 0 ; index < rblDateTime.Items.Count ; index++ )
			{
				rblDateTime.Items[ index ].Attributes.Add( "onclick" , "ChangeDefaultDate(this)" );
			}
			// The date picker follows the current web's regional settings; the calendar type is
			// converted by name between the two enum types.
			SPRegionalSettings regionalSetting = SPContext.Current.Web.RegionalSettings;
			dtcDate.LocaleId = Convert.ToInt32( regionalSetting.LocaleId );
			dtcDate.Calendar = (SPCalendarType)Enum.Parse( typeof( SPCalendarType ) , regionalSetting.CalendarType.ToString() );
			dtcDate.HoursMode24 = regionalSetting.Time24;
		}

		/// <summary>
		/// Initialize variable configuration
		/// </summary>
		protected void InitContentValue( string variableName )
		{
			List<Variable> variables = helper.GetVariables();
			// Names are matched exactly and case-sensitively; if no variable matches, the form is
			// left empty.
			Variable variable = variables.Find(p => p.Name == variableName);

			if (variable != null)
			{
				tbName.Text = variable.Name;
				// The type's names share one value, so the item is found by the value its name stands for.
				rblType.SelectedValue = rblType.Items.Cast<ListItem>().First(item => (VariableType)Enum.Parse(typeof(VariableType), item.Value) == variable.VariableType).Value;

				switch (variable.VariableType)
				{
					case VariableType.User:
						peUser.CommaSeparatedAccounts = variable.DefaultValue;
						break;
					case VariableType.YesOrNo:
						ddlBoolean.SelectedValue = variable.DefaultValue;
						break;
					case VariableType.Float:
						tbNumber.Text = variable.DefaultValue;
						break;
					case VariableType.Integer:
						tbInteger.Text = variable.DefaultValue;
						break;
					case VariableType.MultiLine:
						tbMultiple.Text = variable.DefaultValue;
						break;
					case VariableType.DateTime:
						// A DateTime default holds either a marker value from rblDateTime or a
						// date string. Any value containing "Blank" or "Todaydate" is selected as
						// it is; anything else is treated as a specific date and parsed.
						if ( variable.DefaultValue.Contains("Blank") || variable.DefaultValue.Contains("Todaydate"))
						{
							rblDateTime.SelectedValue = variable.DefaultValue;
						}
						else
						{
							rblDateTime.SelectedValue = "SpecifyDate";
							if (!string.IsNullOrEmpty(variable.DefaultValue))
							{
								dtcDate.SelectedDate = DateTime.Parse(variable.DefaultValue);
							}
						}
						break;
					default:
						// Single text.
						tbDefaultValue.Text = variable.DefaultValue;
						break;
				}
			}
		}

		/// <summary>
		/// Get variable configuration by selecting value.
		/// </summary>
		protected Variable getVariable( Variable variableinfo )
		{
			if ( variableinfo == null )
				variableinfo = new Variable();

			variableinfo.Name = tbName.Text.Trim();
			// SelectedValue holds the enum name of the type, so Enum.Parse turns it back into a
			// VariableType.
			variableinfo.VariableType = (VariableType)Enum.Parse(typeof(VariableType), rblType.SelectedValue);

			switch (variableinfo.VariableType)
			{
				case VariableType.DateTime:
					// If "SpecifyDate" is chosen but the picker is invalid or empty, the marker
					// string itself stays as the default value.
					variableinfo.DefaultValue = rblDateTime.SelectedValue; // blank , todaydate
					if (variableinfo.DefaultValue == "SpecifyDate" && dtcDate.IsValid && !dtcDate.IsDateEmpty)
					{
						variableinfo.DefaultValue = dtcDate.SelectedDate.ToString();
					}
					break;
				case VariableType.Float:
					variableinfo.DefaultValue = tbNumber.Text.Trim();
					break;
				case VariableType.Integer:
					variableinfo.DefaultValue = tbInteger.Text.Trim();
					break;
				case VariableType.User:
					// Resolved accounts are joined with commas. For example, accounts a and b give
					// "a,b," and then "a,b" once the trailing comma is trimmed; with no accounts
					// resolved, the default stays empty.
					ArrayList users = peUser.ResolvedEntities;
					variableinfo.DefaultValue = "";

					if (users.Count > 0)
					{
						foreach (PickerEntity user in users)
						{
							variableinfo.DefaultValue += user.EntityData["AccountName"].ToString() + ",";
						}
						variableinfo.DefaultValue = variableinfo.DefaultValue.Replace(",,", ",");
						variableinfo.DefaultValue = variableinfo.DefaultValue.TrimEnd(',');
					}

					break;
				case VariableType.YesOrNo:
					variableinfo.DefaultValue = ddlBoolean.SelectedValue;
					break;
				case VariableType.Hyperlink:
					variableinfo.DefaultValue = "";
					break;
				case VariableType.MultiLine:
					variableinfo.DefaultValue = tbMultiple.Text;
					break;
				// The default value is left untouched, so an edited variable keeps its earlier
				// value and a new one keeps whatever a fresh Variable starts with.
				case VariableType.ListItemID:
					break;
				default:
					// Single text
					variableinfo.DefaultValue = tbDefaultValue.Text;
					break;
			}

      return variableinfo;
		}

		#endregion

		#region Event

		protected void btnOK_Click( object sender , EventArgs e )
		{
			// Type-specific checks run first, and any failure returns before anything is saved.
			// For example, "12.5" fails the integer check.
			VariableType type = (VariableType)Enum.Parse(typeof(VariableType), rblType.SelectedValue);
			switch (type)
			{
				case VariableType.DateTime:
					if (rblDateTime.SelectedValue == "SpecifyDate")
					{
						dtcDate.Validate();

						if (!dtcDate.IsValid)
						{
							divDateErrorMsg.Visible = false;
							return;
						}

						// An empty picker is reported only when a specific date was chosen.
						if (dtcDate.IsDateEmpty)
						{
							divDateErrorMsg.Visible = true;
							return;
						}
					}
					break;
				case VariableType.User:
					peUser.Validate();

					if (!peUser.IsValid)
						return;
					break;
				case VariableType.Integer:
					int num = 0;
					if (!int.TryParse(tbInteger.Text, out num))
					{
						divIntegerErrorMsg.Attributes.Add("style", "display:inline-block;color: Red;");
						return;
					}
					break;
				case VariableType.Float:
					double flo = 0;
					if (!double.TryParse(tbNumber.Text, out flo))
					{
						divNumberErrorMsg.Attributes.Add("style", "display:inline-block;color: Red;");
						return;
					}
					break;
			}

			List<Variable> variables = helper.GetVariables();
			if (!string.IsNullOrEmpty(requestVariableName))
			{
				// The name is checked only when it has changed, so saving under the same name does
				// not clash with the variable itself.
				if (requestVariableName.Trim() != tbName.Text.Trim() && !IsValidVariableName(variables, tbName.Text.Trim()))
					return;

				// getVariable writes into the instance it is given, so the variable found in the
				// list is updated in place and the return value is not needed.
				getVariable(variables.Find(p => p.Name == requestVariableName));
			}
			else
			{
				// Add Varaibale
				Variable variable = getVariable(null);
				// If there is no list yet, a new one is created so the first variable can be
				// added.
				if (variables != null)
				{
					if (!IsValidVariableName(variables, variable.Name.Trim()))
						return;
				}
				else
				{
					variables = new List<Variable>();
				}
				variables.Add(variable);
			}

			// The whole list, including the new or updated variable, is saved before the dialog
			// closes.
			helper.SaveVariables(variables);
			helper.CloseWindow();
		}

		protected bool IsValidVariableName( List<Variable> variables , string variableName )
		{
			bool isValid = true;
			Regex reg = new Regex( regVariableName );

			// The pattern check runs first, so a name that fails it never reaches the duplicate
			// check.
			if ( !reg.IsMatch( variableName ) )
			{
				divErrorInfo.InnerHtml = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableNameError);
				isValid = false;
			}
			else if ( variables.Find( p => p.Name.ToLower() == variableName.ToLower() ) != null )
			{
				// Duplicates are found ignoring case, so "Total" clashes with an existing "total".
				// The message echoes the typed name, HTML-encoded.
				divErrorInfo.InnerHtml = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableNameExists), Microsoft.SharePoint.Utilities.SPHttpUtility.HtmlEncode(tbName.Text));
				isValid = false;
			}

			return isValid;
		}

		#endregion
	}
}
