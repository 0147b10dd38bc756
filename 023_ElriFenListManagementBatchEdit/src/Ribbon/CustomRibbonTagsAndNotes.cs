/*
 * Emits a startup script that sets client-side flags from server-side checks. OnPreRender starts
 * with a tag-and-note flag set to true and clears it based on UserProfileServiceHandler results.
 * On list pages it also lets CheckPermission append item-count and permission flags for the folder
 * that CurrentFolder picks from SPContext. The script's statements run only when window.ElriFen
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.BatchEdit.TagAndNote;

namespace ElriFen.ListManagement.BatchEdit.Ribbon
{
    public class CustomRibbonTagsAndNotes : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script starts by assigning true. The check below can append a false assignment
            // after it, and because both statements run in order, the later false wins.
            StringBuilder jsScriptBuiler = new StringBuilder("var ElriFen_ListManagement_BatchEdit_tagAndNoteCanHandle = true;");

            UserProfileServiceHandler handler = new UserProfileServiceHandler(Context);
            // Null results are resolved differently for each value: an unknown availability counts
            // as available, an unknown anonymity counts as anonymous, and unknown social access
            // counts as not allowed. For example, available=null, anonymous=false, social=true
            // leaves the flag true.
            if (!(handler.IsUserProfileServiceAvailable ?? true) || (handler.IsAnonymousAccess ?? true)
                || !(handler.CanUseSocialFeature ?? false))
            {
                jsScriptBuiler.Append("ElriFen_ListManagement_BatchEdit_tagAndNoteCanHandle = false;");
            }

            // Without a list in context, CheckPermission never runs and none of the
            // ElriFen.ListManagement flags are written.
            if (SPContext.Current.List != null)
            {
                CheckPermission(jsScriptBuiler);
            }
            // Keyed by ClientID, so two instances of this control on a page each register their
            // own script. The flags are applied only once the ElriFen object exists in the page.
            Page.ClientScript.RegisterStartupScript(GetType(), this.ClientID, "bpe$('body').ready(function(){if(window.ElriFen){" + jsScriptBuiler.ToString() + "}});", true);
        }

        void CheckPermission(StringBuilder scriptBuiler)
        {
            // Any exception is swallowed. Statements appended before the failure stay in the
            // script, so a throw after the item-count step leaves HaveItemCache set and both
            // permission flags unwritten.
            try
            {
                ///HaveItemCache
                if (CurrentFolder.ItemCount == 0)
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HaveItemCache=false;");
                }
                else
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HaveItemCache=true;");
                }

                //HavePermissionCache
                bool editPermission = false;
                bool settingPermission = false;
                // If the folder has no item, permissions are checked on the list; otherwise they
                // are checked on the folder's item. CurrentFolder is rebuilt on every read: two
                // reads on the first path, four on the second.
                if (CurrentFolder.Item == null)
                {
                    if (SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                    {
                        editPermission = true;
                    }
                    if (SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                    {
                        settingPermission = true;
                    }
                }
                else
                {
                    if (CurrentFolder.Item.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                    {
                        editPermission = true;
                    }
                    if (CurrentFolder.Item.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                    {
                        settingPermission = true;
                    }
                }
                if (editPermission)
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HavePermissionCache=true;");
                }
                else
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HavePermissionCache=false;");
                }
                if (settingPermission)
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HaveSettingPermissionCache=true;");
                }
                else
                {
                    scriptBuiler.Append("ElriFen.ListManagement.HaveSettingPermissionCache=false;");
                }
            }
            catch
            { }
        }

        protected SPFolder CurrentFolder
        {
            get
            {
                // An empty RootFolderUrl yields the list's root folder; otherwise the folder is
                // fetched by URL from the current web.
                if (string.IsNullOrEmpty(SPContext.Current.RootFolderUrl))
                {
                    return SPContext.Current.List.RootFolder;
                }
                else
                {
                    return SPContext.Current.Web.GetFolder(SPContext.Current.RootFolderUrl);
                }
            }
        }
    }
}
