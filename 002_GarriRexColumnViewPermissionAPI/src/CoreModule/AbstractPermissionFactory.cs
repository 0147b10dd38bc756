/*
 * Base for factories that hand out view and column permission providers for a list, sharing one
 * container loaded from configuration.
 */
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.ViewPermissionModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace GarriRex.ColumnViewPermission.API.CoreModule
{
    public abstract class AbstractPermissionFactory
    {
        protected Ioc Ioc { get; set; }

        protected AbstractPermissionFactory()
        {
            // Resolves the file under the SharePoint setup folder; every factory shares the
            // container, so the file is read only when the first factory is built.
            Ioc = Ioc.GetContainer(
                SPUtility.GetGenericSetupPath(
                    @"TEMPLATE\LAYOUTS\ElriFen.ColumnViewPermission\Configuration.xml"));
        }
        public abstract IViewPermissionProvider CreateViewPermission(SPList list);


        public abstract IColumnPermissionProvider CreateColumnPermission(SPList list);
    }
}
