namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// Handed to each page as it opens and closes. The operation the pages choose is kept on the
    /// form (InstallerForm.Operation).
    /// </summary>
    public class InstallOptions
    {
    }

    public enum InstallOperation
    {
        Install,
        Upgrade,
        Repair,
        Uninstall
    }
}
