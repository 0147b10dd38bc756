using System;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// The members of Permission Boost's ProjectGlobal (008) that the web services setup uses.
    /// 008's class needs the whole product to compile, so the setup program has its own.
    /// </summary>
    static class ProjectGlobal
    {
        /// <summary>
        /// Column View Permission's feature (the same id as in 008); its version must be 3 or later.
        /// </summary>
        public static readonly Guid ColumnPermissionFeatureId = new Guid("1D27901A-6A24-42c2-A743-BC0CD187002C");

        /// <summary>
        /// Key of the server property that holds the version of the web services installed on it.
        /// </summary>
        public static readonly string ServiceKey = "ElriFen_PermissionBoost_WebServices";

        public static readonly string ServiceVersion = "3.0.0.0";
    }
}
