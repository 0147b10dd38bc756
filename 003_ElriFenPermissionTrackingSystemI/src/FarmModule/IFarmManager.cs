/*
 * Declares one call returning all web applications as an SPWebApplicationCollection.
 */
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.FarmModule
{
    public interface IFarmManager
    {
        SPWebApplicationCollection GetAllWebApplications();
    }
}
