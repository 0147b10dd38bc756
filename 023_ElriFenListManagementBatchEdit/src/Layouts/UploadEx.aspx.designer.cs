namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public partial class UploadEx
    {
        protected global::System.Web.UI.HtmlControls.HtmlImage Img1;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral2;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral3;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral4;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral5;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral6;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral7;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral8;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral9;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral10;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral11;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral12;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral13;
        protected global::Microsoft.SharePoint.WebControls.ScriptLink ScriptLink1;
        protected global::Microsoft.SharePoint.WebControls.UIVersionedContent UIVersionedContent1;
        protected global::Microsoft.SharePoint.WebControls.UIVersionedContent UIVersionedContent2;
        protected global::System.Web.UI.WebControls.Literal Literal3;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral14;
        protected global::System.Web.UI.WebControls.Literal Literal4;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral15;
        protected global::Microsoft.SharePoint.WebControls.InputFormRequiredFieldValidator InputFormRequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.CustomValidator CustomValidator1;
        protected global::System.Web.UI.WebControls.Literal Literal5;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral16;
        protected global::System.Web.UI.UserControl LocationPickerSectionMultiple;
        protected global::System.Web.UI.WebControls.Literal Literal6;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnOK;
    }
}
