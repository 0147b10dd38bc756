/*
 * Serves as the base page for the list permission settings pages. From the List request parameter
 * it finds the list, demands Manage Lists rights and loads the stored PermissionAssociationDataV1.
 * Data is looked up first in the request, then on the list's root folder, then on the web under a
 * list-specific key. On Submit it is saved to the list after the web copy is removed. Between
 * requests, the serialized data travels in Context.Items, set on prerender and before the
 * Server.Transfer in Redirect. Derived pages set settingKey in their constructor and supply
 * FormName and the setting type.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Xml.Serialization;
using ElriFen.License;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;
using ElriFen.Util.Xml;


namespace ElriFen.PermissionBoost
{
    public abstract class PermissionSettingPage : PageBase, IPermissionPageBase
    {
        protected PermissionAssociationDataV1 associationData = new PermissionAssociationDataV1();
        protected SPList list;
        protected LicenseUtilityEx licenseUtil;
        protected Guid listId;
        public static readonly string ClearEvent = "clearevent";

        protected static readonly string ASSOCIATION_DATA = "AssociationData";
        protected static readonly string REDIRECT_URL = "RedirectUrl";
        protected string settingKey = string.Empty;

        public PermissionSettingPage()
            :base()
        {
            // The built-in rights check is off; CheckPermission in OnInit checks rights against
            // the list instead.
            RightsCheckMode = LayoutsPageBase.RightsCheckModes.None;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            licenseUtil = ProjectGlobal.GetLicenseUtility(this.Web, PermissionProductType.ColumnViewPermission);

            // A missing List parameter throws SPException; a value that is not a GUID makes the
            // Guid constructor throw FormatException.
            if (!string.IsNullOrEmpty(this.Request.Params["List"]))
            {
                listId = new Guid(this.Request.Params["List"]);
                this.list = this.Web.Lists[listId];
            }
            else
            {
                throw new SPException(PermissionSettingPageRes.NoListException);
            }

            // Runs after the list is resolved and before data is loaded, so users without rights
            // are redirected before any settings are read.
            CheckPermission();

            LoadAssociationData();

            ClearEventHandlerNoteForm.RediectToClearEventPage(this.Page);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Context.Items[ASSOCIATION_DATA] = XmlSerializerT<PermissionAssociationDataV1>.Serialize(associationData);
        }

        protected void LoadAssociationData()
        {
            // Data posted with the request wins, then the root folder property, then the web
            // property keyed by settingKey plus the list ID. If none is found, the default
            // instance stays.
            if (this.Request.Params[ASSOCIATION_DATA] != null)
            {
                associationData = InternalLoadAssociationData(this.Request.Params[ASSOCIATION_DATA]);
            }
            else if (list.RootFolder.Properties.ContainsKey(settingKey))
            {
                associationData = InternalLoadAssociationData((string)list.RootFolder.Properties[settingKey]);
            }
            else if (this.Web.Properties[settingKey + list.ID] != null)
            {
                associationData = InternalLoadAssociationData(this.Web.Properties[settingKey + list.ID]);
            }
        }

        protected string CollectAssociationData()
        {
            return XmlSerializerT<PermissionAssociationDataV1>.Serialize(associationData);
        }

        protected PermissionSetting AssociationData
        {
            get
            {
                // Built lazily from the parts on first access, so the page control and the OK
                // handler share one object.
                if (associationData.PermissionSetting2 == null)
                {
                    associationData.PermissionSetting2 = associationData.GetUpdatedPermissionSetting();
                }
                return associationData.PermissionSetting2;
            }
        }

        public SPList List
        {
            get { return list; }
        }

        public void Redirect(string redirectUrl)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(this.Request.QueryString["List"]))
            {
                parameters.Add("List", this.Request.QueryString["List"]);
            }

            // Keeps the List parameter on the target URL so the next page can find the list.
            string url = (ElriFen.Web.UrlUtility.AppendParameters(redirectUrl, parameters));

            Context.Items[ASSOCIATION_DATA] = XmlSerializerT<PermissionAssociationDataV1>.Serialize(associationData);
            Server.Transfer(string.Format("SettingRedirectPage.aspx?{0}={1}", REDIRECT_URL, HttpUtility.UrlEncode(url)));

        }

        public void Submit()
        {
            // Removes the web-level copy, leaving the list's root folder property as the stored
            // copy.
            SecurityUtility.RemoveWebProperty(list.ParentWeb, settingKey + list.ID);
            SecurityUtility.SaveListProperty(list, settingKey, CollectAssociationData());

            // After saving, returns to the same list settings page that Cancel uses.
            Cancel();
        }

        public void Cancel()
        {
            SPUtility.Redirect(string.Format("listedit.aspx?List={0}", list.ID), SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        public abstract String FormName { get; }
        public abstract PermissionSettingType PermissionSettingType { get; }

        private void CheckPermission()
        {
            SPList thisList = this.list;
            // A null list, or a user without ManageLists on it, is sent to the access denied page.
            if (thisList == null || !thisList.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                ProjectGlobal.RedirectToAccessDeniedPage();
            }
        }

        private static PermissionAssociationDataV1 InternalLoadAssociationData(string associationDataString)
        {
            PermissionAssociationDataV1 associationData = PermissionAssociationDataV1.Deserialize(associationDataString);

            // Unreadable stored data falls back to a fresh default instance, so associationData is
            // never null after loading.
            if (associationData == null)
            {
                associationData = new PermissionAssociationDataV1();
            }
            return associationData;
        }
    }
}
