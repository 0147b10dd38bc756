using System.Linq;
using Microsoft.SharePoint.Administration;

namespace ElriFen.EnterpriseSolution.BLL.ServerModule
{
    /// <summary>
    /// The farm's servers as the licence counts them.
    /// </summary>
    public class ServerService
    {
        /// <summary>
        /// Servers of the local farm that serve web pages: web front-ends and single-server installs.
        /// </summary>
        public int GetFrontEndServerCount()
        {
            return SPFarm.Local.Servers.Count(s => s.Role == SPServerRole.WebFrontEnd || s.Role == SPServerRole.SingleServer);
        }
    }
}
