namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public partial class EditOneByOne
    {
        protected global::Microsoft.SharePoint.WebControls.CssRegistration CssRegistration1;

        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink1;

        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink11;

        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink2;

        protected global::ElriFen.ListManagement.BatchEdit.WebControls.EditOneByOneForm PropertyEditForm;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow CheckInSection;

        protected global::System.Web.UI.WebControls.Literal CheckInDes;

        protected global::System.Web.UI.WebControls.CheckBox CheckIn;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow VersionSection;

        protected global::System.Web.UI.WebControls.Literal Literal1;

        protected global::System.Web.UI.WebControls.Literal Literal5;

        protected global::System.Web.UI.WebControls.RadioButtonList CheckInTypeRadioButtonList;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow SwitchRadioSection;

        protected global::System.Web.UI.WebControls.Literal Literal2;

        protected global::System.Web.UI.WebControls.Literal Literal4;

        protected global::System.Web.UI.WebControls.RadioButtonList CheckOutSwitchRadioButtonList;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow CheckInCommentSection;

        protected global::System.Web.UI.WebControls.Literal Literal3;

        protected global::System.Web.UI.WebControls.Literal Literal6;

        protected global::System.Web.UI.WebControls.TextBox CheckInComment;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow CheckInErrorSection;

        protected global::System.Web.UI.WebControls.Literal CheckInErrorMessage;

        protected global::System.Web.UI.WebControls.Label Message;

        protected global::System.Web.UI.WebControls.Button ImagePrev;

        protected global::System.Web.UI.WebControls.Label TotalCount;

        protected global::System.Web.UI.WebControls.Button ImageNext;

        protected global::System.Web.UI.WebControls.Button OKButton;

        protected global::System.Web.UI.WebControls.Button CancelButton;

        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral labFormTitle;

        protected global::System.Web.UI.WebControls.Label labPageTitle;
    }
}
