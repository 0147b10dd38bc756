using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using ElriFen.License.Resources;
using ElriFen.SharePoint;

namespace ElriFen.License.Management
{
    /// <summary>
    /// The licence centre's "register" dialog (VerifyLicenseForm.aspx?FeatureId=...): a licence code is entered or
    /// uploaded (LicenseCodeForm), checked and stored by FeatureLicenseVerifier, and the result is shown by
    /// MessageForm.aspx. Farm administrators only.
    /// </summary>
    public class VerifyLicenseForm : PageBase
    {
        protected Literal PageTitleLiteral;
        protected Literal TitleAreaLiteral;
        protected Label ProductNameLabel;
        protected Label LicenseCodeLabel;
        protected TextBox LicenseCodeTextBox;
        protected Button VerifyButton;

        private static readonly string MessagePageUrl = "MessageForm.aspx";

        private string FeatureId
        {
            get { return Request.QueryString["FeatureId"]; }
        }

        protected override bool CheckUserPermissions()
        {
            return SPFarm.Local.CurrentUserIsAdministrator();
        }

        protected override void SetPageResource()
        {
            base.SetPageResource();
            PageTitleLiteral.Text = VerifyLicenseFormRes.PageTitle;
            TitleAreaLiteral.Text = VerifyLicenseFormRes.PageTitle;
            LicenseCodeLabel.Text = VerifyLicenseFormRes.LicenseCodeLabel;
            VerifyButton.Text = VerifyLicenseFormRes.VerifyButton;

            SPFeatureDefinition feature = null;
            Guid id;
            if (!string.IsNullOrEmpty(FeatureId) && Guid.TryParse(FeatureId, out id))
            {
                feature = SPFarm.Local.FeatureDefinitions[id];
            }
            ProductNameLabel.Text = feature == null ? string.Empty : new ElriFenFeature(feature).ProductName;
        }

        /// <summary>
        /// Registers the code and shows the result: success, or the reason the code was refused (with the cause
        /// of a format error as detail).
        /// </summary>
        protected void VerifyButton_Click(object sender, EventArgs e)
        {
            bool success;
            string message;
            string detail = string.Empty;
            try
            {
                new FeatureLicenseVerifier(FeatureId).Verify(LicenseCodeTextBox.Text.Trim());
                success = true;
                message = VerifyLicenseFormRes.RegisteredMessage;
            }
            catch (FormatException ex)
            {
                success = false;
                message = ex.Message;
                detail = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
            }
            catch (InvalidLicenseException ex)
            {
                success = false;
                message = ex.Message;
            }

            Context.Items[MessageForm.TransferKey.Success] = success;
            Context.Items[MessageForm.TransferKey.Message] = message;
            Context.Items[MessageForm.TransferKey.Detail] = detail;
            Server.Transfer(MessagePageUrl);
        }
    }
}
