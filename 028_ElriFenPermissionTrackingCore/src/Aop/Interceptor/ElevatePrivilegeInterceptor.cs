using AopAlliance.Intercept;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.Core.Aop.Interceptor
{
    /// <summary>
    /// If any argument of the intercepted call is an SPSite, this interceptor opens a
    /// system-account site for the same site ID and zone and puts it in that argument's slot.
    /// </summary>
    public class ElevatePrivilegeInterceptor : IMethodInterceptor
    {
        public object Invoke(IMethodInvocation invocation)
        {
            object result;
            object[] paramArr;
            SPSecurity.CodeToRunElevated code = null;

            result = null;

            //if contain SPSite on the invocation.Arguments and run the function in rubbing elevated privileges code.
            SPSite site = null;
            SPSite systemElevatedSite = null;
            int siteIndex = -1;
            paramArr = invocation.Arguments;
            // The first SPSite found is used, wherever it sits in the argument list.
            foreach (var param in paramArr)
            {
                siteIndex++;
                site = param as SPSite;
                if (site != null)
                {
                    break;
                }
            }
            if (site != null)
            {
                if (code == null)
                {
                    code = delegate
                               {
                                   //SPSite t should be dispose it in run elevated code block.
                                   //the site do not have a UserToken.
                                   using (var spSite = new SPSite(site.ID, site.Zone))
                                   {
                                       //do not call spSite any functions if authenticated check is permitted.
                                       //obtains SPUserToken that has all permissions allowed
                                       //the site stays open for the call and is disposed after it.
                                       systemElevatedSite = new SPSite(site.ID, site.Zone, spSite.SystemAccount.UserToken);
                                       // The site is written to the position where the SPSite was found.
                                       invocation.Arguments[siteIndex] = systemElevatedSite;
                                   }
                               };
                }
                // Only the site construction runs with elevated rights. The target call itself
                // runs after this, under the caller's identity.
                SPSecurity.RunWithElevatedPrivileges(code);
            }

            try
            {
                result = invocation.Proceed();
            }
            finally
            {
                if (systemElevatedSite != null)
                {
                    systemElevatedSite.Dispose();
                }
            }
            return result;
        }
    }
}
