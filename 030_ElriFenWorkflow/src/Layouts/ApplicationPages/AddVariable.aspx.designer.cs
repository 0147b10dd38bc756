namespace ElriFen.Workflow.Layouts.ApplicationPages
{
	public partial class AddVariable
	{
		protected global::ElriFen.Workflow.Controls.TinyMceEditor TinyMCE;
		protected global::System.Web.UI.WebControls.TextBox tbName;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorInfo;
		protected global::System.Web.UI.WebControls.RadioButtonList rblType;
		protected global::System.Web.UI.WebControls.TextBox tbDefaultValue;
		protected global::System.Web.UI.WebControls.TextBox tbMultiple;
		protected global::Microsoft.SharePoint.WebControls.PeopleEditor peUser;
		protected global::System.Web.UI.WebControls.RadioButtonList rblDateTime;
		protected global::System.Web.UI.WebControls.Panel divDate;
		protected global::Microsoft.SharePoint.WebControls.DateTimeControl dtcDate;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDateErrorMsg;
		protected global::System.Web.UI.WebControls.DropDownList ddlBoolean;
		protected global::System.Web.UI.WebControls.TextBox tbNumber;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNumberErrorMsg;
		protected global::System.Web.UI.WebControls.TextBox tbInteger;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divIntegerErrorMsg;
		protected global::System.Web.UI.HtmlControls.HtmlInputButton btnDelete;
		protected global::System.Web.UI.WebControls.Button btnSubmit;
		protected global::System.Web.UI.WebControls.Button btnCancel;
	}
}
