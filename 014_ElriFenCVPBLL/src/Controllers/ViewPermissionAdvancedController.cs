/*
 * Merges posted advanced view-permission settings into a list's stored configuration and writes it
 * back. The stored conf is loaded, each key present in the table overwrites its field, and the
 * whole conf is saved in one call. Nothing is written if a value fails to parse.
 */
using System;
using System.Collections;
using ElriFen.PermissionBoost;
using ElriFen.PermissionBoost.Settings;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>The advanced settings of a list's view permission: the default for views no part names, and the redirect page.</summary>
    public static class ViewPermissionAdvancedController
    {
        /// <summary>
        /// Keys of the posted table: DefaultViewPermissionType ("Visible"/"Invisible"), EnableRedirectPage,
        /// ViewUnavailableMessage, AllViewUnavailableMessage, NextViewButtonMessage, HomePageButtonMessage.
        /// Keys not posted keep their stored values.
        /// </summary>
        public static void SaveViewPermissionAdvanceSetting(SPWeb web, string listId, Hashtable setting)
        {
            // A listId that is not Guid text throws here, before anything is loaded.
            SPList list = web.Lists[new Guid(listId)];
            ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(list);
            if (setting["DefaultViewPermissionType"] != null)
            {
                // Parsing ignores case, so "visible" works; any other text throws before the save.
                conf.DefaultViewPermissionType = (DefaultViewPermissionType)Enum.Parse(typeof(DefaultViewPermissionType), setting["DefaultViewPermissionType"].ToString(), true);
            }
            // A list without redirect settings gets a fresh object, so its message fields start
            // from that object's defaults.
            RedirectPageSetting redirect = conf.RedirectPageSetting ?? new RedirectPageSetting();
            if (setting["EnableRedirectPage"] != null)
            {
                // Convert.ToBoolean accepts "True" or "false" strings and throws on any other
                // text, again before the save.
                redirect.EnableRedirectPage = Convert.ToBoolean(setting["EnableRedirectPage"]);
            }
            redirect.ViewUnavailableMessage = Text(setting, "ViewUnavailableMessage", redirect.ViewUnavailableMessage);
            redirect.AllViewUnavailableMessage = Text(setting, "AllViewUnavailableMessage", redirect.AllViewUnavailableMessage);
            redirect.NextViewButtonMessage = Text(setting, "NextViewButtonMessage", redirect.NextViewButtonMessage);
            redirect.HomePageButtonMessage = Text(setting, "HomePageButtonMessage", redirect.HomePageButtonMessage);
            conf.RedirectPageSetting = redirect;
            ViewPermissionMainController.SaveViewPermissionConf(list, conf);
        }

        /// <summary>
        /// Only a missing or null key keeps the stored text; a posted empty string replaces it with
        /// empty.
        /// </summary>
        private static string Text(Hashtable setting, string key, string stored)
        {
            return setting[key] != null ? setting[key].ToString() : stored;
        }
    }
}
