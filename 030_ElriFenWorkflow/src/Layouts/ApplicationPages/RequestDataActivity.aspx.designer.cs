namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class RequestDataActivity
    {
        protected global::ElriFen.Workflow.Controls.TinyMceEditor TinyMCE;
        protected global::System.Web.UI.WebControls.Label LbCollectFrom;
        protected global::ElriFen.Workflow.Controls.RecipientSelector FromSelector;
        protected global::System.Web.UI.WebControls.Label FromRequeired;
        protected global::System.Web.UI.WebControls.Label LbDatas;
        protected global::System.Web.UI.WebControls.HiddenField HFUserDatas;
        protected global::System.Web.UI.WebControls.HiddenField HfVariables;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral2;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral3;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral4;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral5;
        protected global::System.Web.UI.WebControls.Label ErrorMapping;
        protected global::System.Web.UI.WebControls.Image ImgAddContentType;
        protected global::System.Web.UI.WebControls.HyperLink LinkAddContentType;
        protected global::System.Web.UI.WebControls.CheckBox chbEnableSendEmail;
        protected global::System.Web.UI.WebControls.Label EmailSettingLabel;
        protected global::System.Web.UI.WebControls.Label LbEmailSubject;
        protected global::ElriFen.Workflow.Controls.FieldEditControl EmailSubjectPicker;
        protected global::System.Web.UI.WebControls.Label ErrorRequiredEmailSubject;
        protected global::System.Web.UI.WebControls.Label LbEmailBody;
        protected global::System.Web.UI.WebControls.TextBox TxtEmailBody;
        protected global::ElriFen.SharePoint.WebControls.ColumnPicker EmailBodyPicker;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
    }
}
