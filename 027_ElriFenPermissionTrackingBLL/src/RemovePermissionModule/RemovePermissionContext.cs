using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule {
    /// <summary>
    /// Immutable after construction; carries one data grid row's removal request together with the
    /// principals and the operation log used for it.
    /// </summary>
    internal class RemovePermissionContext {
        /// <summary>
        /// Kept as object so rows of any data grid item type can be passed.
        /// </summary>
        public object DataGridRow { get; private set; }

        /// <value><c>true</c> if this instance is remove group; otherwise, <c>false</c>.</value>
        public bool IsRemoveGroup { get; private set; }

        /// <value><c>true</c> if this instance is remove directly; otherwise, <c>false</c>.</value>
        public bool IsRemoveDirectly { get; private set; }

        /// <value>The principal profiles.</value>
        public List<PrincipalProfile> PrincipalProfiles { get; private set; }

        /// <value>The operation log info.</value>
        public OperationLogInfo OperationLogInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemovePermissionContext"/> class.
        /// </summary>
        /// <param name="dataGridRow">The data grid row.</param>
        /// <param name="isRemoveGroup">if set to <c>true</c> [is remove group].</param>
        /// <param name="isRemoveDirectly">if set to <c>true</c> [is remove directly].</param>
        /// <param name="principalProfiles">The principal profiles.</param>
        /// <param name="operationLogInfo">The operation log info.</param>
        public RemovePermissionContext(object dataGridRow, bool isRemoveGroup, bool isRemoveDirectly, List<PrincipalProfile> principalProfiles, OperationLogInfo operationLogInfo) {
            DataGridRow = dataGridRow;
            IsRemoveGroup = isRemoveGroup;
            IsRemoveDirectly = isRemoveDirectly;
            // The caller's list is stored as given rather than copied, so later changes to it are
            // seen here.
            PrincipalProfiles = principalProfiles;
            // The log info object is stored by reference, so removal details added through it
            // reach the caller's instance.
            OperationLogInfo = operationLogInfo;
        } 
    }
}
