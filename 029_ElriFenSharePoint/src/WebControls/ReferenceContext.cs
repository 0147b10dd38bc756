using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Security;

using Microsoft.SharePoint;

namespace ElriFen.SharePoint.WebControls
{
  /// <summary>
  /// Keeps elevated SPSite and SPWeb objects open for the lifetime of the context, keyed by
  /// lower-cased id. Dispose must be called to release them.
  /// </summary>
  public abstract class ReferenceContext:IDisposable
  {
    private Dictionary<string, SPSite> cachedPrivilegedSites = new Dictionary<string, SPSite>();
    private Dictionary<string, SPWeb> cachedPrivilegedWebs = new Dictionary<string, SPWeb>();


    public abstract List<Variable> GetVariables();

    /// <summary>
    /// Performs the specified <see cref="SecurityUtility.CodeToRunElevatedWithWeb" /> 
    /// in a manner that discards the access denied exception wrap by elevated context.
    /// </summary>
    /// <param name="siteId"></param>
    /// <param name="webId"></param>
    /// <param name="codeToRun"></param>
    public void RunWithPrivileged(string siteId, string webId, SecurityUtility.CodeToRunElevatedWithWeb codeToRun)
    {
      codeToRun(this.GetPrivilegedWeb(siteId, webId));
    }

    #region IDisposable Members

    public void Dispose()
    {
      // Webs are released before the sites that opened them.
      foreach( SPWeb web in cachedPrivilegedWebs.Values )
        if( web != null )
          web.Dispose();

      foreach( SPSite site in cachedPrivilegedSites.Values )
        if( site != null )
          site.Dispose();
    }

    #endregion

    #region routines for running elevated

    /// <summary>
    /// Throws when either id is null or empty. Lookups ignore the case of the id, so the same web
    /// id in any casing shares one cached SPWeb.
    /// </summary>
    private SPWeb GetPrivilegedWeb(string siteId, string webId)
    {
      if(string.IsNullOrEmpty(siteId))
        throw new NullReferenceException("siteId is null.");

      if(string.IsNullOrEmpty(webId))
        throw new NullReferenceException("webId is null.");

      SPWeb web = null;
      if(cachedPrivilegedWebs.ContainsKey(webId.ToLower()))
      {
        web = cachedPrivilegedWebs[webId.ToLower()];
      }
      else
      {
        SPSite site = this.GetPrivilegedSite(siteId);
        // new Guid throws FormatException when webId is not a GUID string.
        web = site.OpenWeb(new Guid(webId));
        cachedPrivilegedWebs.Add(webId.ToLower(), web);
      }

      return web;
    }

    private SPSite GetPrivilegedSite(string siteId)
    {
      if(string.IsNullOrEmpty(siteId))
        throw new NullReferenceException("siteId is null.");

      SPSite privilegedSite = null;

      // Get SPSite from cached of request
      if(cachedPrivilegedSites.ContainsKey(siteId.ToLower()))
      {
        privilegedSite = cachedPrivilegedSites[siteId.ToLower()];
      }
      else
      {
        // Define the code to run elevated.
        SPSecurity.CodeToRunElevated elevatedGetSite = delegate
        {
          using(SPSite site = new SPSite(new Guid(siteId)))
          {
            // The outer SPSite only supplies the system account token. The copy built from it is
            // cached and stays open until Dispose.
            privilegedSite = new SPSite(site.ID, site.SystemAccount.UserToken);
            this.cachedPrivilegedSites.Add(siteId.ToLower(), privilegedSite);
          }
        };

        // If elevation fails with a security, unauthorized-access or SPException, the same
        // delegate is retried under the process identity. Any other exception propagates.
        SecurityUtility.RunWithoutAccessDenied(delegate
        {
          try
          {
            // First level of escalation: Run the code elevated.
            SPSecurity.RunWithElevatedPrivileges(elevatedGetSite);
          }
          catch(Exception ex)
          {
            // Identify known exceptions, including security and unauthorized access failures.
            if(ex is SecurityException ||
               ex is UnauthorizedAccessException ||
               ex is SPException)
            {
              // Second level of elevation: Run the code using the process account.
              SecurityUtility.RunWithProcessIdentity(elevatedGetSite);
            }
            else
              throw;
          }
        });
      }

      return privilegedSite;
    }

    #endregion
  }
}
