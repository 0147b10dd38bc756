/*
 * Shared base for the batch pages. It requires ManageLists on the context list, resolves the
 * target list from the List query value, and restores the batch settings from the AssociationData
 * request value. Pages move on through Redirect, which carries the list ID and the serialized
 * settings to SettingRedirectPage by a server transfer. Cancel goes back to the list settings
 * page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.License;
using ElriFen.Util.Xml;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    public abstract class PermissionBatchPageBase : PageBase, IPermissionPageBase
    {
        private SPList list;

        protected LicenseUtilityEx licenseUtil;

        public PermissionBatchPageBase()
        {
            // Rights are checked at PreInit, before OnInit runs the list-level check.
            this.RightsCheckMode = RightsCheckModes.OnPreInit;
        }

        public static readonly string SettingRedirectPage = "SettingRedirectPage.aspx";

        protected static readonly string ASSOCIATION_DATA = "AssociationData";
        protected static readonly string REDIRECT_URL = "RedirectUrl";

        public abstract string FormName
        {
            get;
        }

        /// <summary>
        /// Starts as empty settings, so a page opened without AssociationData still has an object.
        /// It becomes null only when deserializing fails.
        /// </summary>
        private PermissionSettingPart associationData = new PermissionSettingPart();
        public PermissionSettingPart AssociationData
        {
            get
            {
                return associationData;
            }

            set
            {
                associationData = value;
            }
        }

        protected Guid listId;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // This check uses the list from the SharePoint context, not the one named by the List
            // parameter resolved next.
            this.CheckPermission();

            licenseUtil = ProjectGlobal.GetLicenseUtility(this.Web, PermissionProductType.PermissionBatch);

            if (!String.IsNullOrEmpty(Request.Params["List"]))
            {
                // The List value must be a GUID string. Without it the page throws instead of
                // running with no list.
                listId = new Guid(Request.Params["List"]);
                list = this.Web.Lists[listId];
            }
            else
            {
                throw new Microsoft.SharePoint.SPException(PermissionSettingPageRes.NoListException);
            }

            this.LoadAssociationData();
        }

        private void LoadAssociationData()
        {
            if (Request.Params[ASSOCIATION_DATA] != null)
            {
                try
                {
                    this.associationData = XmlSerializerT<PermissionSettingPart>.Deserialize(Request.Params[ASSOCIATION_DATA]);
                }
                catch (Exception)
                {
                    // Null tells the pages that the settings were unreadable, and the apply form
                    // then does nothing.
                    this.associationData = null;
                }
            }
        }

        private void CheckPermission()
        {
            SPList list = SPContext.Current.List;
            if (!list.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
                return;
            }
        }

        public SPList List
        {
            get
            {
                return list;
            }
        }

        public void Redirect(string redirectUrl)
        {
            Dictionary<string, string> pageParams = new Dictionary<string, string>();
            // The List value is copied over only when it is present in the query string itself.
            if (!String.IsNullOrEmpty(this.Request.QueryString["List"]))
            {
                pageParams.Add("List", this.Request.QueryString["List"]);
            }

            string url = UrlUtility.AppendParameters(redirectUrl, pageParams);

            // Server.Transfer keeps the same HttpContext, so the serialized settings put in
            // Context.Items reach SettingRedirectPage. The target URL is URL-encoded into that
            // page's RedirectUrl parameter.
            this.Context.Items[ASSOCIATION_DATA] = XmlSerializerT<PermissionSettingPart>.Serialize(this.AssociationData);
            this.Server.Transfer(String.Format("{0}?{1}={2}", SettingRedirectPage, REDIRECT_URL, SPEncode.UrlEncode(url)));
        }

        public PermissionSettingType PermissionSettingType
        {
            get { return PermissionSettingType.None; }
        }

        public void Submit()
        {
            
        }

        public void Cancel()
        {
            SPUtility.Redirect(string.Format("listedit.aspx?List={0}", list.ID), SPRedirectFlags.Default | SPRedirectFlags.UseSource | SPRedirectFlags.Trusted, HttpContext.Current);
        }
    }
}
