/*
 * Builds the fixed chain of part handlers, linked through Successor, and returns its head. Each
 * handler either returns a result or passes the context on, so the order sets precedence: the
 * anonymous and part-setting exclusions come first, then the specified-user exclusion, anonymous
 * inclusion, the current-list and external-list exclusions, the three inclusions, and finally
 * EmptyPartColumnPermissionHandler.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    static class PartColumnPermissionHandlerChainGenerator
    {
        public static IPartColumnPermissionHandler CreatePartColumnPermissionHandler()
        {
            // New handler instances are created on each call, so separate chains share no handler
            // objects.
            IPartColumnPermissionHandler handler = new ExcludeAnonymousPartColumnPermissionHandler()
            {
                Successor = new ExcludePartSettingPartColumnPermissionHandler()
                {
                    Successor = new ExcludeSpecifyUserPartColumnPermissionHandler()
                    {
                        Successor = new IncludeAnonymousPartColumnPermissionHandler()
                        {
                            Successor = new ExcludeCurrentListUserPartColumnPermissionHandler()
                            {
                                Successor = new ExcludeExternalListUserPartColumnPermissionHandler()
                                {
                                    Successor = new IncludeSpecifyUserPartColumnPermissionHandler()
                                    {
                                        Successor = new IncludeCurrentListUserPartColumnPermissionHandler()
                                        {
                                            Successor = new IncludeExternalListUserPartColumnPermissionHandler()
                                            {
                                                Successor = new EmptyPartColumnPermissionHandler()
                                        }}}}}}}}};


            return handler;
        }
    }
}
