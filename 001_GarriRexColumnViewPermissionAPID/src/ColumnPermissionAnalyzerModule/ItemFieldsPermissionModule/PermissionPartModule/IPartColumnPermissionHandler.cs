namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    /// <summary>
    /// Column permission handler interface
    /// </summary>
    interface IPartColumnPermissionHandler
    {
        /// <summary>
        /// Set column permission next handler
        /// </summary>
        IPartColumnPermissionHandler Successor { set; }

        /// <summary>
        /// Analyze fields permission
        /// </summary>
        TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext);
    }
}
