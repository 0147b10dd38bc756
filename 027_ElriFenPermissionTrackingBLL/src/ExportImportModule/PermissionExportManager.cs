/*
 * Runs the permission-set handler chain over the selected items and returns the resulting
 * ScopePermissionPersistance serialized as XML. The scope name that the chain records on its
 * context is copied into ScopeName, so ScopeName is meaningful only after
 * GetExportSerializedString has been called.
 */
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.Core.Xml;
using ElriFen.PermissionTracking.BLL.ExportImportModule.Export;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule
{
    public class PermissionExportManager : IPermissionExportManager
    {
        #region IPermissionExportManager Members

        public string ScopeName { get; set; }

        /// <summary>
        /// Gets the export serialized string.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public string GetExportSerializedString(string items)
        {
            var returnValue = string.Empty;

            // A fresh chain and context are built on every call, so nothing from an earlier export
            // is reused.
            IPermissionSetHandler exportHandler =
                PermissionSetHandlerChainGenerator.GeneratePermissionSetHandler();

            var permissionSetHandlerContext = new PermissionSetHandlerContext(items);

            returnValue =
                XmlSerializerT.Serialize<ScopePermissionPersistance>(
                    exportHandler.HandleRequest(permissionSetHandlerContext));

            // ScopeName is read from the context after HandleRequest, which is the point at which
            // the chain has filled it in.
            ScopeName = permissionSetHandlerContext.ScopeName;

            return returnValue;

        }

        #endregion
    }
}
