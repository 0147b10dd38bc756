/*
 * Reads and writes settings on the local SharePoint farm. The version lookup maps the major part
 * of the farm build number to a version value. The property save writes a key only when its stored
 * string differs. If that write fails because access is denied, it retries under the system
 * account for the given site. Any other failure, or a failure of that retry, leads to one more
 * attempt under the process identity.
 */
using ElriFen.SharePoint.Security;
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using ElriFen.Common;


namespace ElriFen.SharePoint.Administration
{
    public class SPBFarmUtility
    {

		public static SharePointVersion GetSharePointFarmVersion()
		{
			SharePointVersion version = SharePointVersion.Unknown;
			int querybuildVersionMajor = SPFarm.Local.BuildVersion.Major;
			switch(querybuildVersionMajor) 
			{
				// Major 12 maps to SP2007 and 14 to SP2010; any other major, such as 15, gives
				// Unknown.
				case 12:
					version = SharePointVersion.SP2007;
					break;
				case 14:
					version = SharePointVersion.SP2010;
					break;
				default:
					version = SharePointVersion.Unknown;
					break;
			}
			return version;
		}

		/// <summary>
		/// Save the farm property
		/// </summary>
		/// <param name="site"></param>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public static void SaveLocalFarmProperty(SPSite site, string key, string value)
		{
			try 
			{
				// Update runs only when the key is missing or holds another string, so saving the
				// same value twice writes only once.
				if(SPFarm.Local.Properties[key] == null || SPFarm.Local.Properties[key].ToString() != value)
				{
					SPFarm.Local.Properties[key] = value;
					SPFarm.Local.Update();
				}
			}
			catch(Exception ex)
			{
				try 
				{
					if(ex is System.UnauthorizedAccessException || ex is System.Security.SecurityException||(ex is SPException && ex.InnerException is System.UnauthorizedAccessException))
					{
                        SecurityUtility.RunWithSystemAccountPrivileges(site, delegate(SPSite delegateSite)
                        {
                            SPFarm.Local.Properties[key] = value;
                            SPFarm.Local.Update();
                        });
					}
					else 
					{
						// The rethrow is caught by the outer handler below, so every first-attempt
						// failure ends in a process-identity retry, and only errors from that
						// retry leave the method.
						throw;
					}
				}
				catch(Exception)
				{
					//Intellegent would try process identy with admin
                    SecurityUtility.RunWithProcessIdentity(delegate() 
					{
						SPFarm.Local.Properties[key]=value;
						SPFarm.Local.Update();
					});
				}
			};
		}
    }
}
