using System;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// Reads the farm's solution store: whether a product's solution is deployed, and its version.
    /// </summary>
    internal static class SharePointUtility
    {
        public static bool IsSolutionInstalled(Guid solutionId)
        {
            SPSolution solution = GetSolution(solutionId);
            return solution != null && solution.Deployed;
        }

        /// <summary>
        /// Empty when the solution is not in the farm or carries no version.
        /// </summary>
        public static string GetInstalledSolutionVersion(Guid solutionId)
        {
            SPSolution solution = GetSolution(solutionId);
            if (solution == null || solution.Version == null)
            {
                return string.Empty;
            }
            return solution.Version;
        }

        /// <summary>
        /// Null when the solution is not in the farm.
        /// </summary>
        private static SPSolution GetSolution(Guid solutionId)
        {
            return SPFarm.Local.Solutions[solutionId];
        }
    }
}
