// Stand-in for Microsoft.SharePoint.SPFile (added by base-web for 024's CheckoutEx): checking a file out to the
// user's local drafts (offline) or on the server.
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFile
    {
        /// <summary>Checks the file out; offline when checkOutToLocal. The last-modified date that SharePoint compares
        /// with the local copy is not kept here.</summary>
        public void CheckOut(bool checkOutToLocal, string lastModifiedDate)
        {
            CheckOut();
            if (checkOutToLocal)
            {
                Xml.SetAttributeValue("CheckOutType", SPCheckOutType.Offline.ToString());
                SPFarm.Local.Save();
            }
        }
    }
}
