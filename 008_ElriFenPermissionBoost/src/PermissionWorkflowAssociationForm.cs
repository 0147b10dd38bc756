/*
 * Drives the workflow association page for the permission workflow on a list. During init it
 * requires a list and no content type, and it rejects a second association of the same base
 * workflow on that list. It then loads the association settings, taking them first from a posted
 * AssociationData value and otherwise from the stored association. When the user moves to a
 * sub-page, Redirect serializes the in-memory settings into the request context and transfers to a
 * redirect page with the list and content-type query values preserved. Submitting serializes the
 * same object as the workflow's association data.
 */
namespace ElriFen.PermissionBoost
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using HtmlTextWriter = System.Web.UI.HtmlTextWriter;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.Security;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;

    using ElriFen.Common;
    using ElriFen.SharePoint;
    using ElriFen.License;
    using ElriFen.Util.Xml;
    using ElriFen.Web;
    using Microsoft.SharePoint.Workflow;


    /// <summary>
    /// This page is the starting point for user to customize the permission setting
    /// that will be used when an item is created/changed.
    /// </summary>
    public class PermissionWorkflowAssociationForm : AssociationPageBase, IPermissionPageBase
    {
        /// <summary>
        /// Name shared by the request parameter read in LoadAssociationData and the Context.Items
        /// key written in Redirect, so settings round-trip between pages under one name.
        /// </summary>
        protected static readonly string ASSOCIATION_DATA = "AssociationData";
        protected static readonly string REDIRECT_URL = "RedirectUrl";
        protected LicenseUtilityEx licenseUtil;
        protected PermissionAssociationDataV1 associationData = new PermissionAssociationDataV1();


        /// <summary>
        /// Override the OnInit protection in order to do validation
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Must run before anything that uses licenseUtil; it is tied to the current web and
            // the item-permission product.
            this.licenseUtil = ProjectGlobal.GetLicenseUtility(this.Web, PermissionProductType.ItemPermission);

            // Find list ans content type from post
            // Make sure the list can be figured out and no content type is given.
            if (this.list == null || this.contentType != null)
            {
                throw new SPException(
                    PermissionWorkflowAssociationFormRes.AssociationException);
            }

            // This is a new instance of the workflow
            if (!this.workflowAssociationExists)
            {
                // Only a new association is checked; editing an existing one skips the duplicate
                // test.
                SPWorkflowAssociation association = MiscUtility.GetAssociationByBaseID(
                    this.list, ProjectGlobal.PermissionWorkflowId);

                if (association != null)
                {
                    throw new SPException(
                        PermissionWorkflowAssociationFormRes.DuplicateWorkflowException);
                }
            }

            // Loading happens before the redirect helper so the settings are in place if the page
            // continues.
            this.LoadAssociationData();
            ClearEventHandlerNoteForm.RediectToClearEventPage(this.Page);
        }

        /// <summary>
        /// Load association data.
        /// </summary>
        protected void LoadAssociationData()
        {
            // Posted or transferred data wins over the stored association, so edits made on
            // sub-pages are not overwritten by the saved copy.
            if (Request.Params[ASSOCIATION_DATA] != null)
            {
                this.associationData = PermissionAssociationDataV1.Deserialize(Request.Params[ASSOCIATION_DATA]);
            }
            else if ((this.workflowAssociation != null)
                && !string.IsNullOrEmpty(this.workflowAssociation.AssociationData))
            {
                this.associationData = PermissionAssociationDataV1.Deserialize(this.workflowAssociation.AssociationData);
            }

            // Covers both a failed deserialization that returns null and a null result for stored
            // data, leaving a usable empty settings object.
            if (this.associationData == null)
            {
                this.associationData = new PermissionAssociationDataV1();
            }
        }

        /// <summary>
        /// Collect association data.
        /// </summary>
        /// <returns>Association data.</returns>
        protected override string CollectAssociationData()
        {
            string associationContent = string.Empty;
            associationContent = XmlSerializerT<PermissionAssociationDataV1>.Serialize(this.associationData);
            return associationContent;
        }

        #region IPermissionPageBase

        /// <summary>
        /// Redirect into a URL.
        /// </summary>
        /// <param name="redirectUrl">The url to be redirected.</param>
        public void Redirect(string redirectUrl)
        {
            Dictionary<string, string> dicParams = new Dictionary<string, string>();

            // Only non-empty values are carried over; an absent List or ctype is simply omitted
            // from the target URL.
            if (!string.IsNullOrEmpty(Request.QueryString["List"]))
            {
                dicParams.Add("List", Request.QueryString["List"]);
            }

            if (!string.IsNullOrEmpty(Request.QueryString["ctype"]))
            {
                dicParams.Add("ctype", Request.QueryString["ctype"]);
            }

            string urlToRedirectPage = UrlUtility.AppendParameters(redirectUrl, dicParams);
            // Write back association to a context variable
            this.Context.Items[ASSOCIATION_DATA] = XmlSerializerT<PermissionAssociationDataV1>.Serialize(this.associationData);

            // The target URL is URL-encoded so that its own query string stays inside the single
            // RedirectUrl parameter.
            this.Server.Transfer(
                string.Format(
                    "AssociationRedirectPage.aspx?{0}={1}",
                    REDIRECT_URL,
                    HttpUtility.UrlEncode(urlToRedirectPage)));
        }

        #endregion
        /// <summary>
        /// Base values for this page: no form name and no setting type; a derived page can override
        /// them.
        /// </summary>
        public virtual string FormName
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual PermissionSettingType PermissionSettingType
        {
            get
            {
                return PermissionSettingType.None;
            }
        }


        public PermissionSetting AssociationData
        {
            get
            {
                // Built lazily from the item settings the first time it is read and then reused,
                // so later reads return the same object that edits are made on.
                if (this.associationData.PermissionSetting2 == null)
                {
                    this.associationData.PermissionSetting2 = this.associationData.UpdateItemPermissionSetting();
                }
                return this.associationData.PermissionSetting2;

            }
        }

        public SPList List
        {
            get { return this.list; }
        }

        /// <summary>
        /// Hides the base method with a public wrapper; a call made through a base-class reference
        /// still reaches the base method directly.
        /// </summary>
        public new void Submit()
        {
            base.Submit();
        }

        public new void Cancel()
        {
            base.Cancel();
        }


    }
}
