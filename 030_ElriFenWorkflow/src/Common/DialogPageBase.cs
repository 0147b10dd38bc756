/*
 * Base class for dialog pages hosted in a master page. It gives derived pages cached access to the
 * master's OK button, Cancel button, license control and variable picker, each found by a fixed
 * control ID. In OnInit the first three are fetched and the OK button's Click is tied to the
 * virtual OnSave, which a concrete dialog overrides to save its input. ManageLicense then reflects
 * the license state in the license control and in whether OK can be clicked.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.SharePoint;
using ElriFen.License;
using ElriFen.Workflow.Controls;

namespace ElriFen.Workflow.Common
{
    public class DialogPageBase : PageBase
    {
        // Settings
        private static readonly string OkButtonId = "OkButton";
        private static readonly string CancelButtonId = "CancelButton";
        private static readonly string LicenseControlId = "SPBLicenseControl";
        private static readonly string VariablePickerId = "variablePicker1";

        // Properties
        private Button okButton = null;
        private Button cancelButton = null;
        private LicenseControl sPBLicenseControl = null;
        /// <summary>
        /// Filled lazily by the LicenseUtil getter and then kept for the page's lifetime.
        /// </summary>
        private LicenseUtilityEx licenseUtil = null;
        private VariablePicker variablePicker = null;

        protected LicenseUtilityEx LicenseUtil
        {
            get
            {
                if (this.licenseUtil == null)
                {
                    this.licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }

        protected Button OkButton
        {
            get
            {
                if (okButton == null)
                {
                    // When the lookup returns null, nothing useful is cached, so later reads
                    // search the master again. A control that exists but is not a Button also
                    // comes back as null.
                    okButton = this.FindControlFromMaster(OkButtonId) as Button;
                }
                return okButton;
            }
        }

        protected Button CancelButton
        {
            get
            {
                if (cancelButton == null)
                {
                    cancelButton = this.FindControlFromMaster(CancelButtonId) as Button;
                }
                return cancelButton;
            }
        }

        protected LicenseControl SPBLicenseControl
        {
            get
            {
                if (sPBLicenseControl == null)
                {
                    sPBLicenseControl = this.FindControlFromMaster(LicenseControlId) as LicenseControl;
                }
                return sPBLicenseControl;
            }
        }

        protected VariablePicker VariablePickerControl
        {
            get
            {
                if (variablePicker == null)
                {
                    variablePicker = this.FindControlFromMaster(VariablePickerId) as VariablePicker;
                }
                return variablePicker;
            }
        }

        /// <summary>
        /// No behaviour by default; a concrete dialog overrides it to save its fields.
        /// </summary>
        protected virtual void OnSave(object sender, EventArgs e)
        {

        }

        // Functions
        private Control FindControlFromMaster(string id)
        {
            return this.Master.FindControl(id);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (this.Master != null)
            {
                this.sPBLicenseControl = this.FindControlFromMaster(LicenseControlId) as LicenseControl;
                this.okButton = this.FindControlFromMaster(OkButtonId) as Button;
                this.cancelButton = this.FindControlFromMaster(CancelButtonId) as Button;
                // From here on, a postback triggered by OK calls the derived page's OnSave
                // override.
                okButton.Click += new EventHandler(OnSave);
            }
        }

        protected override void ManageLicense()
        {
            if (SPBLicenseControl != null)
            {
                // All four values are refreshed from LicenseUtil on each call, and the control is
                // shown only when ShowLicenseManagementMessage is true.
                this.SPBLicenseControl.Visible = this.LicenseUtil.ShowLicenseManagementMessage;
                SPBLicenseControl.DisplayMode = this.LicenseUtil.LicenseMessageDisplayMode;
                SPBLicenseControl.LicenseMesssage = this.LicenseUtil.LicenseManagementMessage;
                SPBLicenseControl.LicenseLinkUrl = this.LicenseUtil.LicensePageUrl;
            }

            if (this.OkButton != null)
            {
                // With an invalid license OK is disabled, so its Click, and with it OnSave, cannot
                // fire.
                this.OkButton.Enabled = this.LicenseUtil.LicenseValid;
            }
        }
    }
}
