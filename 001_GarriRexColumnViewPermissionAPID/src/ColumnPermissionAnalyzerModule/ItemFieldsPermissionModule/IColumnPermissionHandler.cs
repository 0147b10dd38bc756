namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    /// <summary>
    /// Column permission handler interface
    /// </summary>
    interface IColumnPermissionHandler
    {
        /// <summary>
        /// Set column permission next handler
        /// </summary>
        IColumnPermissionHandler Successor { set; }

        /// <summary>
        /// Analyze fields permission
        /// </summary>
        TResult AnalyzeFields<TResult>(ValidationContext validationContext);
        
    }
}
