/*
 * Looks up localized strings in a resource assembly that is loaded once, in the static
 * constructor. The assembly name takes the version and public key of the executing assembly and
 * uses the invariant culture. The server culture is captured at the same time. GetString uses the
 * current thread's UI culture while an HTTP context exists and falls back to that server culture
 * otherwise; the other methods use the server culture or a culture the caller passes in.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Web;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Microsoft.SharePoint;
using System.Security.Principal;
using Microsoft.SharePoint.Administration;

namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
	internal class StringResourceManager
	{
		private static CultureInfo defaultCulture;

		private static System.Resources.ResourceManager resourceManager;

		/// <summary>
		/// The private constructor keeps the class usable only through its static members.
		/// </summary>
		private StringResourceManager() { }

		/// <summary>
		/// The assert lets the type initializer read files for the assembly load even when callers
		/// up the stack lack that permission.
		/// </summary>
		[FileIOPermission(SecurityAction.Assert, AllFiles = FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery)]
		static StringResourceManager()
		{
			System.Reflection.AssemblyName currentAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			System.Reflection.AssemblyName safNameToLoad = new AssemblyName();
			safNameToLoad.Name = "Microsoft.Office.Server.intl";
			safNameToLoad.Version = currentAssemblyName.Version;
			safNameToLoad.SetPublicKey(currentAssemblyName.GetPublicKey());
			safNameToLoad.CultureInfo = CultureInfo.InvariantCulture;

			// If this load fails, the type initializer throws, and every later use of the class
			// fails with TypeInitializationException.
			System.Reflection.Assembly resourceAssembly = System.Reflection.Assembly.Load(safNameToLoad);

			resourceManager = new System.Resources.ResourceManager("Microsoft.Office.Server.Strings", resourceAssembly);
			
			defaultCulture = SPGlobalAdmin.ServerCulture;
		}

		/// <summary>
		/// Get the resource by resource id.
		/// </summary>
		/// <param name="resourceId">Resource identity.</param>
		/// <returns>Resource string.</returns>
		internal static string GetString(LocStringId resourceId)
		{
			// The enum member's name is used as the resource key.
			return GetString(resourceId.ToString());
		}

		/// <summary>
		/// Get the resource by resource id.
		/// </summary>
		/// <param name="resourceName">Resource identity.</param>
		/// <returns>Resource string.</returns>
		internal static string GetString(string resourceName)
		{
			if (HttpContext.Current != null)
			{
				return resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
			}
			return GetStringUsingInstalledLanguage(resourceName);
		}

		internal static string GetStringUsingInstalledLanguage(string resourceName)
		{
			// ResourceManager.GetString returns null for a key that is not in the resources.
			return resourceManager.GetString(resourceName, defaultCulture);
		}


        internal static string GetStringWithCultureInfo(string resourceName, CultureInfo cultureInfo)
        {
            return resourceManager.GetString(resourceName, cultureInfo);
        }
	}
}
