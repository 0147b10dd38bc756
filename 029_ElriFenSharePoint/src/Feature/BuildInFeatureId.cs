using System;

namespace ElriFen.SharePoint.Feature
{
    /// <summary>
    /// Ids of the products' features that other products look for.
    /// </summary>
    public static class BuildInFeatureId
    {
        /// <summary>
        /// Column View Permission (the farm feature whose definition 014 reads for the product's version).
        /// </summary>
        public static readonly Guid ColumnViewPermissionId = new Guid("1d27901a-6a24-42c2-a743-bc0cd187002c");
    }
}
