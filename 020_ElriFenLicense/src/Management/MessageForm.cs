/*
 * Shows the outcome of a license registration in a SharePoint modal dialog page. OnLoad reads
 * message, detail and success from HttpContext.Items under the TransferKey names, and the PageBase
 * overrides then shape the page from those fields. Success shows the thanks table, while failure
 * shows the error text and a Back button. Close ends the dialog and hands the success flag to the
 * opener, and Back transfers the request to VerifyLicenseForm.aspx.
 */
using System;
using System.Web;
using Microsoft.SharePoint.WebControls;
using ElriFen.Web;
using ElriFen.SharePoint;

namespace ElriFen.License.Management
{
    /// <summary>
    /// Shows the result of a license registration.
    /// </summary>
    public class MessageForm : PageBase
    {
        #region Fields And Consts

        protected System.Web.UI.WebControls.Literal PageTitleLiteral;

        protected System.Web.UI.WebControls.Image TitleAreaImage;

        protected System.Web.UI.WebControls.Literal TitleAreaLiteral;

        protected System.Web.UI.WebControls.Label ErrorMessageLabel;

        protected System.Web.UI.WebControls.Panel DetailPanel;

        protected System.Web.UI.WebControls.Literal DetailLabel;

        protected System.Web.UI.WebControls.Button BackButton;

        protected System.Web.UI.WebControls.Button CloseButton;

        protected System.Web.UI.WebControls.Table SucceedMesageTable;

        protected System.Web.UI.WebControls.Label SucceedLabel;

        protected System.Web.UI.WebControls.Label ThanksLabel;

        protected System.Web.UI.WebControls.Label DescriptionLabel;

        private static readonly string VerifyLicensePageUrl = "VerifyLicenseForm.aspx";

        private static readonly string SeccessImageUrl = "ElriFen.License.Images.success.png";

        private static readonly string FailedImageUrl = "ElriFen.License.Images.failed.png";

        private string message = string.Empty;

        private string detail = string.Empty;

        /// <summary>
        /// Defaults to true, which matches GetTransferedValue's fallback when no Success value was
        /// passed.
        /// </summary>
        private bool success = true;

        #endregion

        #region TranferKeys

        /// <summary>
        /// Key names under which the values are expected in HttpContext.Items; any page that sends
        /// data here must use the same strings.
        /// </summary>
        internal class TransferKey
        {
            public static readonly string Message = "Message";

            public static readonly string Detail = "Detail";

            public static readonly string Success = "Success";
        }

        #endregion
        #region Event Handlers and virtual methods

        /// <summary>
        /// Load the transferred result values
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A missing or null Message or Detail yields null, replacing the fields' empty-string
            // defaults.
            message = GetTransferedValue<string>(TransferKey.Message);
            detail = GetTransferedValue<string>(TransferKey.Detail);
            success = GetTransferedValue<bool>(TransferKey.Success);
        }

        /// <summary>
        /// Set page's resources
        /// </summary>
        protected override void SetPageResource()
        {
            base.SetPageResource();

            // These overrides read the fields set in OnLoad, so they reflect the transferred
            // result only when PageBase calls them after OnLoad.
            string pageTitle = success ? Resources.MessageFormRes.PageTitleSuccess : Resources.MessageFormRes.PageTitleError;

            PageTitleLiteral.Text = pageTitle;

            if (success)
            {
                // The images are embedded resources of the assembly that defines ImageContainer,
                // so their URL is resolved through that type.
                TitleAreaImage.ImageUrl = Page.ClientScript.GetWebResourceUrl(typeof(ImageContainer), SeccessImageUrl);
            }
            else
            {
                TitleAreaImage.ImageUrl = Page.ClientScript.GetWebResourceUrl(typeof(ImageContainer), FailedImageUrl);
            }

            // On failure only the error label is switched on; on success the thanks table is shown
            // and the detail panel hidden, although DetailLabel is filled either way.
            if (!success)
            {
                ErrorMessageLabel.Text = message;
                ErrorMessageLabel.Visible = true;
            }
            else
            {
                SucceedMesageTable.Visible = true;
                DetailPanel.Visible = false;
                SucceedLabel.Text = message;
                ThanksLabel.Text = Resources.MessageFormRes.ThanksInfo;
                DescriptionLabel.Text = Resources.MessageFormRes.DescriptionText;
            }

            TitleAreaLiteral.Text = success ? Resources.MessageFormRes.RegisterSuccessfully : Resources.MessageFormRes.RegisterError;

            DetailLabel.Text = detail;
            BackButton.Text = Resources.MessageFormRes.Back;
            CloseButton.Text = Resources.MessageFormRes.Close;
        }

        /// <summary>
        /// Set all contorls in the page to a correct visibility
        /// </summary>
        protected override void SetControlVisibility()
        {
            base.SetControlVisibility();
            // Back, which returns to the verification form, is shown only after a failure.
            BackButton.Visible = !success;
        }

        /// <summary>
        /// Register client script of the page
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();

            // Closes the dialog with result 1 and the success flag as a JavaScript true or false
            // literal; return false stops a postback.
            string script = string.Format("SP.UI.ModalDialog.commonModalDialogClose(1, {0}); return false;", success.ToString().ToLower());
            CloseButton.OnClientClick = script;
        }

        /// <summary>
        /// Go back to VerifyLicenseForm.aspx button is clicked
        /// </summary>
        protected void BackButton_Click(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;

            if (context != null)
            {
                // A ResponseEnded flag set to true in Items skips the transfer; a missing flag
                // counts as not ended.
                object responseEnded = context.Items["ResponseEnded"];
                if (responseEnded == null || !((bool)responseEnded))
                {
                    try
                    {
                        context.Response.Clear();
                        // Clearing first drops output already buffered for this page.
                        // Server.Transfer ends the request by throwing ThreadAbortException, which
                        // is caught so it is not treated as an error.
                        context.Server.Transfer(VerifyLicensePageUrl);
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                }
            }
        }
        #endregion

        #region Private methods

        private T GetTransferedValue<T>(string key)
        {
            T transferedValue = default(T);
            // A present, non-null value is cast to T and throws if its type differs. Otherwise the
            // default is returned, except for bool: the test on the boxed default false succeeds
            // and true is returned, so a missing Success means success.
            if (this.Context.Items.Contains(key) && this.Context.Items[key] != null)
            {
                transferedValue = (T)this.Context.Items[key];
            }
            else if (transferedValue is bool)
            {
                transferedValue = (T)((object)true);
            }

            return transferedValue;
        }

        #endregion
    }
}
