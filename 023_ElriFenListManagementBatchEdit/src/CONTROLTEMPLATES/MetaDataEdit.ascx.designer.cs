namespace ElriFen.ListManagement.BatchEdit.CONTROLTEMPLATES
{
    public partial class MetaDataEdit
    {
        protected global::System.Web.UI.WebControls.Panel InheriteSettingPanel;
        protected global::System.Web.UI.UserControl InheritingSettingSection;
        protected global::System.Web.UI.WebControls.RadioButtonList InheritSettingsRadioList;
        protected global::System.Web.UI.UserControl MetaDataEditSection;
        protected global::System.Web.UI.WebControls.CheckBox CBContainsRequire;
        protected global::System.Web.UI.WebControls.Literal LIContainsRequire;
        protected global::System.Web.UI.WebControls.Literal ContainsRequireDescription;
        protected global::System.Web.UI.WebControls.CheckBox CBFillInEmpty;
        protected global::System.Web.UI.WebControls.Literal LIFillInEmpty;
        protected global::System.Web.UI.WebControls.Literal FillInEmptyDescription;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl CheckInShow;
        protected global::System.Web.UI.WebControls.CheckBox CBCheckInShow;
        protected global::System.Web.UI.WebControls.Literal LICheckInShow;
        protected global::System.Web.UI.WebControls.Literal CheckInShowDescription;
        protected global::System.Web.UI.WebControls.CheckBox CBDefaultStatus;
        protected global::System.Web.UI.WebControls.Literal LIDefaultStatus;
        protected global::System.Web.UI.WebControls.Literal DefaultStatusDescription;
        protected global::System.Web.UI.UserControl MetadataEditEnableSection;
        protected global::System.Web.UI.WebControls.HiddenField HiddenPeopleChecked;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::System.Web.UI.WebControls.RadioButtonList MetaDataEnableRadioButtonList;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.RadioButton RadioButtonEveryOne;
        protected global::System.Web.UI.WebControls.RadioButton RadioButtonSpecifiedUsers;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PeopleEditorSpecifiedUsersDiv;
        protected global::Microsoft.SharePoint.WebControls.PeopleEditor PeopleEditorSpecifiedUsers;
        protected global::System.Web.UI.WebControls.RadioButton RadioButtonBlockUsers;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PeopleEditorBlockUsersDiv;
        protected global::Microsoft.SharePoint.WebControls.PeopleEditor PeopleEditorBlockUsers;
        protected global::System.Web.UI.UserControl MetadataPreserveSection;
        protected global::System.Web.UI.WebControls.HiddenField HiddenPreserve;
        protected global::System.Web.UI.WebControls.Literal Literal3;
        protected global::System.Web.UI.WebControls.RadioButtonList RBLPreserve;
        protected global::System.Web.UI.WebControls.Literal Literal4;
        protected global::System.Web.UI.WebControls.RadioButton PreserveEveryOne;
        protected global::System.Web.UI.WebControls.RadioButton PreserveSpecified;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PreserveSpecifiedUsersDiv;
        protected global::Microsoft.SharePoint.WebControls.PeopleEditor PreserveSpecifiedUsers;
        protected global::System.Web.UI.WebControls.RadioButton PreserveBlock;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PreserveBlockUsersDiv;
        protected global::Microsoft.SharePoint.WebControls.PeopleEditor PreserveBlockUsers;
        protected global::System.Web.UI.WebControls.Button OKButton;
        protected global::System.Web.UI.WebControls.Button CancelButton;
        protected global::ElriFen.ListManagement.Core.License.LicenseControl LicenseStatusControl;
    }
}
