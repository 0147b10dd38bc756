/*
 * Base for the handlers of the field permission chain. Each subclass implements AnalyzeFields and
 * either answers or forwards to Successor, which outside code sets and only subclasses can read.
 * The helpers build the empty answer used when analysis stops early, and its shape depends on the
 * securable object type.
 */
using System.Collections.Generic;

using Microsoft.SharePoint;

using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.
    ItemFieldsPermissionModule
{
    internal abstract class ColumnPermissionHandler : IColumnPermissionHandler
    {
        public IColumnPermissionHandler Successor { protected get; set; }

        public abstract TResult AnalyzeFields<TResult>(
           ValidationContext validationContext);

        protected TResult GetEmptyItemFieldsPermission<TResult>(ValidationContext validationContext)
        {
            return (TResult)GetEmptyItemFieldsPermission(validationContext);
        }

        protected object GetEmptyItemFieldsPermission(ValidationContext validationContext)
        {
            // An item gets an ItemFieldsPermission and a list gets a ListFieldsMayBeStatus, each
            // with an empty collection; any other type yields null.
            if (validationContext.SecurableObjectType == SecurableObjectType.SPListItem)
            {
                return new ItemFieldsPermission()
                {
                    FieldPermissions = new List<FieldPermission>()
                };
            }
            if (validationContext.SecurableObjectType == SecurableObjectType.SPList)
            {
                return new ListFieldsMayBeStatus()
                {
                    FieldMayBeStatuses = new List<FieldMayBeStatus>()
                };
            }
            return null;
        }
    }
}
