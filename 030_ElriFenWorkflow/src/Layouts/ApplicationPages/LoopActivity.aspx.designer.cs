namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class LoopActivity
    {
        protected global::System.Web.UI.WebControls.RadioButtonList ConditionTypeRadioButtonList;

        protected global::ElriFen.SharePoint.WebControls.BasicConditionEditor BasicConditionEditor;

        protected global::ElriFen.SharePoint.WebControls.AdvancedConditionEditor AdvancedControl;

        protected global::System.Web.UI.WebControls.Literal Literal2;

        protected global::System.Web.UI.WebControls.CheckBox chbEnableMaxLoopCount;

        protected global::System.Web.UI.WebControls.Literal Literal3;

        protected global::System.Web.UI.WebControls.TextBox txtMaxLoopCount;
    }
}
