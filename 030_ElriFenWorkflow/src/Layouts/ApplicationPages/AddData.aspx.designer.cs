namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class AddData
    {
        protected global::System.Web.UI.WebControls.Label DataNameLabel;

        protected global::System.Web.UI.WebControls.TextBox TextDataName;

        protected global::System.Web.UI.WebControls.Label LbDataNameTip;

        protected global::System.Web.UI.WebControls.Label LbDataType;

        protected global::System.Web.UI.WebControls.RadioButtonList DataTypeRadios;

        protected global::System.Web.UI.WebControls.Label lblDataDescription;

        protected global::System.Web.UI.WebControls.TextBox txtDataDescription;

        protected global::System.Web.UI.WebControls.Label LbExternalValues;

        protected global::System.Web.UI.WebControls.TextBox TxtExternal;

        protected global::System.Web.UI.WebControls.Label LbExternalError;

        protected global::System.Web.UI.WebControls.Label LbDataSoreIn;

        protected global::System.Web.UI.WebControls.DropDownList DDLVariables;

        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
    }
}
