/*
 * Supplies the resource manager for this product name, choosing the language from the current UI
 * culture's LCID on every access.
 */
using System.Resources;
using System.Globalization;


namespace ElriFen.SharePoint.ResourceKeys
{
  internal class InternalResourceManager
  {
		internal static string productName = "ElriFen.Workflow";

    internal static SPBResourceManager Manager
    {
			get
      {
        uint lcid = (uint)CultureInfo.CurrentUICulture.LCID;
        return SPBResourceManager.GetManager(productName, lcid);
      }
    }
  }
}
