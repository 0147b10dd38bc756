namespace ElriFen.Calendar.Layouts.ElriFen.Calendar
{
    public partial class CusAgendarView
    {
        protected global::Microsoft.SharePoint.WebControls.FormDigest FormDigest1;

        protected global::System.Web.UI.WebControls.Button BtnSave;

        protected global::System.Web.UI.WebControls.Button BtnCancel;
    }
}
