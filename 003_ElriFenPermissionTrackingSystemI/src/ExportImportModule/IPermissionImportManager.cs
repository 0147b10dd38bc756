using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;

namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    /// <summary>
    /// Reads permission sets from a file and writes them back onto the selected items.
    /// </summary>
    public interface IPermissionImportManager
    {
        System.Collections.Generic.List<PermissionSet> GetPermissionSets(string filePath);
        /// <summary>
        /// When isRepace is true, existing permissions are replaced rather than appended, matching
        /// the ImportType values below.
        /// </summary>
        string ImportPermissionSets(string filePath, bool isRepace,string items,string sid);
    }

    public enum ImportType
    { 
        Replace,
        Append,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Repace = Replace,
    }
}
