/*
 * Builds providers for a list by asking the shared container for named objects, passing the list
 * as the constructor argument.
 */
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.ViewPermissionModule;
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.CoreModule
{
    public sealed class PermissionFactory : AbstractPermissionFactory
    {
        public PermissionFactory() : base()
        {
        }

        public override IViewPermissionProvider CreateViewPermission(SPList list)
        {
            // The as cast returns null if the configured object does not implement the expected
            // interface, rather than throwing.
            return Ioc.ApplicationContext.GetObject("ViewPermissionProvider", new object[] { list }) as IViewPermissionProvider;
        }

        public override IColumnPermissionProvider CreateColumnPermission(SPList list)
        {
            return Ioc.ApplicationContext.GetObject("ColumnPermissionProvider", new object[] { list }) as IColumnPermissionProvider;
        }
    }
}
