using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import {
    /// <summary>
    /// Carries the state shared by the import handlers for one item row, including the operation
    /// log that collects per-permission detail records.
    /// </summary>
    internal class ImportPermissionSetHandlerContext {
        public ScopePermissionPersistance ScopePermissionPersistance { get; private set; }

        /// <value>The type of the import.</value>
        public ImportType ImportType { get; set; }

        /// <summary>
        /// Kept as object so that any kind of data grid row can be carried; ItemType tells which
        /// kind it is.
        /// </summary>
        public object ItemRow { get; private set; }

        /// <value>The type of the item.</value>
        public DataGridItemType ItemType { get; private set; }

        /// <value>The operation log info.</value>
        public OperationLogInfo OperationLogInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportPermissionSetHandlerContext"/> class.
        /// </summary>
        /// <param name="scopePermissionPersistance">The scope permission persistance.</param>
        /// <param name="importType">Type of the import.</param>
        /// <param name="itemRow">The item row.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="operationLogInfo">The operation log info.</param>
        public ImportPermissionSetHandlerContext(ScopePermissionPersistance scopePermissionPersistance, ImportType importType, object itemRow, DataGridItemType itemType, OperationLogInfo operationLogInfo) {
            ScopePermissionPersistance = scopePermissionPersistance;
            ImportType = importType;
            ItemRow = itemRow;
            ItemType = itemType;
            OperationLogInfo = operationLogInfo;
            // Replaces any detail list already on the supplied log info with a new empty one, so
            // only this import's details are recorded and the caller's log object is changed in
            // place.
            OperationLogInfo.OperationLogDetailInfos = new List<PermissionOperationLogDetailInfo>();
        } 
    }
}
