/*
 * Dialog page for editing an activity's title and its left, right and bottom labels. The helper is
 * rebuilt on every request. The first load copies the node's values into the inputs. The save
 * click reads the node again, overwrites the four values from the inputs, writes it back and
 * closes the window. The license state decides whether Save is enabled.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model;
using ElriFen.License;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class EditLables : PageBase
    {
        protected LicenseControl spbLicenseControl;
        protected TextBox txtTitle;
        protected RequiredFieldValidator txtTitleRequired;
        protected InputFormTextBox txtLeftLabel;
        protected InputFormTextBox txtRightLabel;
        protected InputFormTextBox txtBottomLabel;
        protected Button btnSave;
        protected Button btnCancel;

        private ConfigPageHelper _helper;
        /// <summary>
        /// Shows the license banner as the license settings direct and disables Save when the
        /// license is not valid.
        /// </summary>
        protected override void ManageLicense()
        {
            spbLicenseControl.Visible = LicenseUtil.ShowLicenseManagementMessage;
            spbLicenseControl.DisplayMode = LicenseUtil.LicenseMessageDisplayMode;
            spbLicenseControl.LicenseMesssage = LicenseUtil.LicenseManagementMessage;
            spbLicenseControl.LicenseLinkUrl = LicenseUtil.LicensePageUrl;
            this.btnSave.Enabled = LicenseUtil.LicenseValid;
        }
        #region LicenseUtil

        private LicenseUtilityEx licenseUtil;

        /// <summary>
        /// Fetched once per page instance and cached in licenseUtil, so the several reads in
        /// ManageLicense share one license object.
        /// </summary>
        private LicenseUtilityEx LicenseUtil
        {
            get
            {
                if (licenseUtil == null)
                {
                    licenseUtil = ProjectGlobal.GetProductLicense();
                }
                return licenseUtil;
            }
        }
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            _helper = new ConfigPageHelper(this);
            // Only on first load. On postback the inputs keep the user's edits, which btnOK_Click
            // then reads.
            if (!IsPostBack)
            {
                ActivityNode node = _helper.GetActivityNode();
                txtBottomLabel.Text = node.BottomLabel;
                txtLeftLabel.Text = node.LeftLabel;
                txtRightLabel.Text = node.Rightlabel;
                txtTitle.Text = node.Title;
            }
        }

        protected void btnOK_Click(object sender, EventArgs e)
        {
            // Reads the node again instead of reusing one from Page_Load, because page fields are
            // rebuilt on each request. Only the four label values change before
            // UpdateActivityNode.
            ActivityNode node = _helper.GetActivityNode();
            node.BottomLabel = txtBottomLabel.Text;
            node.Title = txtTitle.Text;
            node.LeftLabel = txtLeftLabel.Text;
            node.Rightlabel = txtRightLabel.Text;
            _helper.UpdateActivityNode(node);
            _helper.CloseWindow();
        }
    }
}
