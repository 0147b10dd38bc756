/*
 * Declares lookups by web-application Guid: its site-collection collection and a list of WebRow
 * entries for root webs.
 */
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using System;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.SystemInterface.WebApplicationModule
{
    public interface IWebApplicationManager
    {
        SPSiteCollection GetWebApplicationSiteCollection(Guid webAppId);
        List<WebRow> GetRootWebs(Guid webAppId);
    }
}
