using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;

namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    /// <summary>
    /// Produces the export text for one scope type; each implementation reports which scope it
    /// handles through ScopeName.
    /// </summary>
    public interface IPermissionExportManager
    {
        string ScopeName { get; }
        string GetExportSerializedString(string items);
    }

    /// <summary>
    /// Distinguishes the kinds of principal that appear in exported permission entries.
    /// </summary>
    public enum UserType
    {
        User,
        SharePointGroup,
        DomainGroup,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        DomainUser = User,
        SPGroup = SharePointGroup,
    }
}
