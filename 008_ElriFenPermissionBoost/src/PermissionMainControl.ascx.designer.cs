namespace ElriFen.PermissionBoost
{
    public partial class PermissionMainControl
    {
        protected global::System.Web.UI.WebControls.Label EnablePermissionTitleLabel;
        protected global::System.Web.UI.WebControls.Label EnablePermissionDescriptionLabel;
        protected global::System.Web.UI.WebControls.Label EnablePermissionLabel;
        protected global::System.Web.UI.WebControls.RadioButtonList EnablePermissionList;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow RelativeColummPermissionRowToViewRow;
        protected global::System.Web.UI.WebControls.Label RelativeColummPermissionRowToViewTitleLabel;
        protected global::System.Web.UI.WebControls.Label RelativeColummPermissionRowToViewDescriptionLabel;
        protected global::System.Web.UI.WebControls.Label RelativeColummPermissionRowToViewLabel;
        protected global::System.Web.UI.WebControls.RadioButtonList RelativeColummPermissionToViewRadioButtons;
        protected global::System.Web.UI.WebControls.RadioButtonList FakeRelativeColummPermissionToViewRadioButtons;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow DefaultViewPermssionRow;
        protected global::System.Web.UI.WebControls.Label DefaultViewPermssionTitleLabel;
        protected global::System.Web.UI.WebControls.Label DefaultViewPermssionDescriptionLabel;
        protected global::System.Web.UI.WebControls.Label DefaultViewPermssionLabel;
        protected global::System.Web.UI.WebControls.RadioButtonList DefaultViewPermssionRadioButtons;
        protected global::System.Web.UI.WebControls.RadioButtonList FakeDefaultViewPermssionRadioButtons;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell PermissionPartsCell;
        protected global::System.Web.UI.WebControls.Label PermissionPartTitleLabel;
        protected global::System.Web.UI.WebControls.Label PermissionPartDescriptionLabel;
        protected global::System.Web.UI.WebControls.Table PermissionPartsTable;
        protected global::System.Web.UI.WebControls.TableHeaderCell EditPartHeaderCell;
        protected global::System.Web.UI.WebControls.TableHeaderCell DeletePartHeaderCell;
        protected global::System.Web.UI.WebControls.TableHeaderCell EnablePartHeaderCell;
        protected global::System.Web.UI.WebControls.TableHeaderCell PartStateHeaderCell;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow AddItemPermissionRow;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow AddFormPermissionRow;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow AddViewPermissionRow;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow EditViewPermissionRedirectPageSettingRow;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow CopyPermissionRow;
        protected global::System.Web.UI.WebControls.LinkButton AddItemPermissionButton;
        protected global::System.Web.UI.WebControls.LinkButton AddFormPermissionButton;
        protected global::System.Web.UI.WebControls.LinkButton AddViewPermissionButton;
        protected global::System.Web.UI.WebControls.LinkButton EditViewPermissionRedirectPageSettingButton;
        protected global::System.Web.UI.WebControls.LinkButton CopyPermissionButton;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell DataMigrationCell;
        protected global::System.Web.UI.WebControls.Label DataMigrationTitleLabel;
        protected global::System.Web.UI.WebControls.Label DataMigrationDescriptionLabel;
        protected global::System.Web.UI.WebControls.Button ImportButton;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton ExportButton;
        protected global::System.Web.UI.WebControls.HiddenField ExportDataHiddenField;
        protected global::System.Web.UI.WebControls.HiddenField FileNameHiddenField;
        protected global::System.Web.UI.WebControls.HiddenField ImportDataHiddenField;
        protected global::System.Web.UI.WebControls.Panel AssignPermissionTitlePanel;
        protected global::System.Web.UI.WebControls.Panel AssignPermissionPanel;
        protected global::System.Web.UI.WebControls.Label AssignPermissionTitleLabel;
        protected global::System.Web.UI.WebControls.Label AssignPermissionDescriptionLabel;
        public global::System.Web.UI.WebControls.CheckBox AssignPermissionCheckBox;
        protected global::System.Web.UI.WebControls.Label LicenseTitleLabel;
        protected global::System.Web.UI.WebControls.Label LicenseDescriptionLabel;
        protected global::System.Web.UI.WebControls.Label WarningLabel;
        protected global::System.Web.UI.WebControls.HyperLink LicenseLink;
        protected global::System.Web.UI.WebControls.Panel DisplayContentPanel;
    }
}
