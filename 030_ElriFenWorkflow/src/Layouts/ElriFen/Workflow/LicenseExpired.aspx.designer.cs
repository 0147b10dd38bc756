namespace ElriFen.Workflow.Layouts.ElriFen.Workflow
{
    public partial class LicenseExpired
    {
        protected global::ElriFen.License.LicenseControl spbLicenseControl;
    }
}
