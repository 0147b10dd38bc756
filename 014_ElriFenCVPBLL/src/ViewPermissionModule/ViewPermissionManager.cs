/*
 * Exposes view-permission configuration operations for SharePoint lists: paging the lists of a
 * web, switching and deleting permission parts, exporting and importing the configuration as XML,
 * and reading or saving advanced settings. Each public method carries the same four attributes,
 * opens the site and web by id through ExecuteOnWeb, and runs a single controller call inside a
 * lambda. Results are copied out of the lambda into captured locals before the web is disposed,
 * and the method returns them only after ExecuteOnWeb has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.ColumnViewPermission.Controllers;
using ElriFen.Core.Xml;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.CVP.SystemInterface.ViewPermissionModule;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionBoost.Settings;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.CVP.BLL.ViewPermissionModule
{
    public class ViewPermissionManager : IViewPermissionManager
    {
        /// <summary>
        /// Callback type that ExecuteOnWeb invokes with the opened web.
        /// </summary>
        private delegate void RunOnWeb(SPWeb web);

        /// <summary>
        /// Opens the site, then the web, runs the callback, and disposes both when the callback
        /// returns or throws. Any SPWeb or SPList the callback obtains must not be kept, which is
        /// why every caller copies plain results into outer variables.
        /// </summary>
        private void ExecuteOnWeb (RunOnWeb runOnWeb, Guid siteId, Guid webId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    runOnWeb(web);
                }
            }
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public object GetWebPermissionConfigurations(Guid siteId,Guid webId, int pageIndex, int pageCount, int type)
        {
            var totalCount = 0;
            // The int is cast directly to ListQueryType with no range check, so any numeric value
            // reaches the controller unchanged.
            var queryType = (ListQueryType)type;
            List<ViewPermissionManageModel> lists = null;
            ExecuteOnWeb((web) =>
            {
                // pageIndex and totalCount are passed by ref and captured by the lambda, so values
                // the controller writes back are the ones returned below.
                lists = SiteViewPermissionController.GetWebPermissionConfigurations(web, web.CurrentUser, pageCount, ref pageIndex, queryType, ref totalCount);
            }, siteId, webId);
            // Lists stays null if the controller assigns nothing; PageIndex echoes the possibly
            // rewritten index.
            return new {Lists =  lists, PageIndex = pageIndex, TotalCount = totalCount };
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SwitchViewPermissionConfState(Guid siteId, Guid webId, Guid listId, bool enabled)
        {
            ExecuteOnWeb((web) =>
            {
                ViewPermissionMainController.SwitchViewPermissionConfState(web, listId, enabled);
            }, siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SwitchViewPermissionConfPartStatus(Guid siteId, Guid webId, Guid listId, Guid partId, bool enabled)
        {
            ExecuteOnWeb((web) =>
            {
                ViewPermissionPartFormController.SwitchViewPermissionConfPartStatus(web, listId, partId, enabled);
            }, siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void DeleteViewPermissionConfPart(Guid siteId, Guid webId, Guid listId, Guid partId)
        {
            ExecuteOnWeb((web) =>
            {
                ViewPermissionMainController.DeleteViewPermissionConfPart(web, listId, partId);
            }, siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public object GetViewPermissionPartById(Guid siteId, Guid webId, string partId, string listId)
        {
            object model = null;
            ExecuteOnWeb((web) =>
            {
                model = ViewPermissionMainController.GetViewPermissionPartById(web, partId, listId);
            }, siteId, webId);
            return model;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public ExportPermissionResult ExportViewPermission(Guid siteId, Guid webId, Guid listId)
        {
            string configText = string.Empty;
            string configFileName = string.Empty;
            ExecuteOnWeb((web) =>
            {
                // The list is looked up only to use its title in the file name.
                SPList list = web.Lists[listId];
                ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(web, listId);
                configText = XmlSerializerT.Serialize(conf);
                // For a web titled Sales and a list titled Orders, this gives Sales_Orders_, then
                // the two resource strings joined by +, then an underscore, the current local date
                // as yyyy-MM-dd, and .xml.
                configFileName = string.Format("{0}_{1}_{2}+{3}_{4}.xml", web.Title, list.Title, SPBColumnViewPermissionUI.View, SPBColumnViewPermissionUI.Permission, DateTime.Now.ToString("yyyy-MM-dd"));
            }, siteId, webId);
            // Encoded as UTF-16 little-endian after the web is closed; an empty configText yields
            // an empty byte array.
            var contentData = Encoding.Unicode.GetBytes(configText);
            return new ExportPermissionResult(contentData, configFileName);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public bool ImportViewPermission(Guid siteId, Guid webId, Guid listId, string configXml)
        {
            // Overwritten inside the callback, so it reports only whether parsing produced a
            // configuration.
            var importSuccess = true;
            ExecuteOnWeb((web) =>
            {
                // The list is resolved before parsing, so a bad listId fails before the XML is
                // examined.
                SPList list = web.Lists[listId];
                var adapter = new DataAdapter();
                ViewPermissionConf conf = adapter.GetViewConf(configXml);
                // A null result from GetViewConf means nothing is saved and false is returned.
                importSuccess = conf != null;
                if (conf != null)
                {
                    //  导入
                    ViewPermissionMainController.SaveViewPermissionConf(list, conf);
                }
            }, siteId, webId);
            return importSuccess;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetClientDataModel(Guid siteId, Guid webId, Guid listId)
        {
            string model = string.Empty;
            ExecuteOnWeb((web) =>
            {
                // The list is resolved through the web's Lists indexer; the returned string is
                // passed back unchanged.
                model = ViewPermissionMainController.GetClientDataModel(web.Lists[listId]);
            }, siteId, webId);
            return model;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public object GetViewAdvanceSetting(Guid siteId, Guid webId, Guid listId)
        {
            object model = null;
            ExecuteOnWeb((web) =>
            {
                ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(web, listId);
                if (conf != null)
                {
                    // Only these two settings are exposed; model remains null when no
                    // configuration is stored for the list.
                    model = new { conf.DefaultViewPermissionType, conf.RedirectPageSetting };
                }
            }, siteId, webId);
            return model;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public void SaveViewPermissionAdvanceSetting(Guid siteId, Guid webId, Guid listId, Hashtable ht)
        {
            ExecuteOnWeb((web) =>
            {
                // The controller takes the list id as its string form; the hashtable is passed
                // through untouched.
                ViewPermissionAdvancedController.SaveViewPermissionAdvanceSetting(web, listId.ToString(), ht);
            }, siteId, webId);
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetAllViewPermissionParts(Guid siteId, Guid webId, Guid listId)
        {
            string parts = string.Empty;
            ExecuteOnWeb((web) =>
            {
                // Returns whatever string the controller builds for the list's parts; string.Empty
                // if the callback assigns nothing.
                parts = ViewPermissionPartFormController.GetAllViewPermissionParts(web.Lists[listId]);
            }, siteId, webId);
            return parts;
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetPermissionPartConfig(Guid siteId, Guid webId, Guid listId, Guid permissionPartId)
        {
            string config = string.Empty;
            ExecuteOnWeb((web) =>
            {
                config = ViewPermissionPartFormController.GetPermissionPartConfig(web.Lists[listId], permissionPartId);
            }, siteId, webId);
            // An empty result becomes the literal text [], so callers get an empty array instead
            // of an empty string; a null result is not equal to "" and is returned as null.
            if (config != "")
            {
                return config;
            }
            return "[]";
            
        }

        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public string GetListViews(Guid siteId, Guid webId, Guid listId)
        {
            string views = string.Empty;
            ExecuteOnWeb((web) =>
            {
                // The views string comes from the controller as is, with no fallback like the one
                // in GetPermissionPartConfig.
                views = ViewPermissionPartFormController.GetListViews(web.Lists[listId]);
            }, siteId, webId);
            return views;
        }
    }
}
