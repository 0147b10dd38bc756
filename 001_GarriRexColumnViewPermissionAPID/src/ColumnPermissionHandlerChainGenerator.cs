/*
 * Builds a fresh handler chain on each call, in this order: feature, base setting, setting part,
 * special user.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.
    ItemFieldsPermissionModule
{
    internal static class ColumnPermissionHandlerChainGenerator
    {
        public static IColumnPermissionHandler CreateColumnPermissionHandler()
        {
            // The base setting handler sits ahead of the later handlers, so a disabled setting
            // ends analysis before they run; the special user handler is last and gets no
            // successor.
            IColumnPermissionHandler features=new FeatureColumnPermissionHandler()
            {
                Successor = new BaseSettingColumnPermissionHandler()
                {
                    Successor = new SettingPartColumnPermissionHandler()
                    {
                        Successor = new SpecialUserColumnPermissionHandler()
                    }
                }
            };
            return features;
        }
    }
}
