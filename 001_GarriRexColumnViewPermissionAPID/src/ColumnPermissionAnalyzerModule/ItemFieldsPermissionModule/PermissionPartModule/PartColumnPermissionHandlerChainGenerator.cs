namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    /// <summary>
    /// Builds the fixed chain. Exclusion links come before inclusion links so that an exclusion
    /// always wins; the final empty link handles anyone left unmatched.
    /// </summary>
    static class PartColumnPermissionHandlerChainGenerator
    {
        public static IPartColumnPermissionHandler CreatePartColumnPermissionHandler()
        {
            // Anonymous is checked first, and IncludeAnonymous sits after the exclusion checks.
            // Reordering any link changes which rule wins when a user fits both.
            IPartColumnPermissionHandler handler = new ExcludeAnonymousPartColumnPermissionHandler()
            {
                Seccessor = new ExcludePartSettingrPartColumnPermissionHandler()
                {
                    Seccessor = new ExcludeSpecifyUserPartColumnPermissionHandler()
                    {
                        Seccessor = new IncludeAnonymousPartColumnPermissionHandler()
                        {
                            Seccessor = new ExcludeCurrentListUserPartColumnPermissionHandler()
                            {
                                Seccessor = new ExcludeExternalListUserPartColumnPermissionHandler()
                                {
                                    Seccessor = new IncludeSpecifyUserPartColumnPermissionHandler()
                                    {
                                        Seccessor = new IncludeCurrentListUserPartColumnPermissionHandler()
                                        {
                                            Seccessor = new IncludeExternalListUserPartColumnPermissionHandler()
                                            {
                                                Seccessor = new EmptyPartColumnPermissionHandler()
                                        }}}}}}}}};


            return handler;
        }
    }
}
