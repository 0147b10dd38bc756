/*
 * Loads a posted license file into the license code text box. A file is accepted only when it is
 * under MaxFileSize and either its extension matches FileExtensionRegex or, with no extension, its
 * content type is text/plain. Any other posted file puts the invalid-format message in the box
 * instead. The regex and message are written to the literals on every load.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.License
{
    public class LicenseCodeForm : Page
    {
        /// <summary>
        /// Size in bytes; the check is strict, so a file of exactly 20000 bytes is rejected.
        /// </summary>
        private static readonly int MaxFileSize = 20000;
        /// <summary>
        /// Matched case-insensitively against the extension alone, for example "license.KEY" gives
        /// ".KEY", which matches.
        /// </summary>
        private static readonly string FileExtensionRegex = "(.txt|.key)$";

        protected FileUpload LicenseFileUpload;
        protected TextBox LicenseCodeTextBox;
        protected Literal fileExtensionPatten;
        protected Literal invalidLicenseFormatMessage;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InternalOnLoad();
        }

        private void InternalOnLoad()
        {
            this.fileExtensionPatten.Text = FileExtensionRegex;
            this.invalidLicenseFormatMessage.Text = ProductLicenseFormRes.LicenseFileError_InvalidFormat;

            if (this.LicenseFileUpload.HasFile)
            {
                long fileSize = this.LicenseFileUpload.PostedFile.ContentLength;
                string postFileExtension = System.IO.Path.GetExtension(this.LicenseFileUpload.FileName);
                string postFileMimeType = this.LicenseFileUpload.PostedFile.ContentType;
                bool validFile = false;

                // When an extension is present the MIME type is never consulted, so a ".pdf" file
                // fails even if sent as text/plain.
                if (!String.IsNullOrEmpty(postFileExtension))
                {
                    Regex regex = new Regex(FileExtensionRegex, RegexOptions.IgnoreCase);
                    validFile = regex.IsMatch(postFileExtension);
                }
                else if (!String.IsNullOrEmpty(postFileMimeType))
                {
                    validFile = postFileMimeType.Equals("text/plain", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    validFile = false;
                }

                if (fileSize < MaxFileSize && validFile)
                {
                    // The uploaded bytes are decoded as ASCII.
                    string fileContent = System.Text.Encoding.ASCII.GetString(this.LicenseFileUpload.FileBytes);
                    this.LicenseCodeTextBox.Text = fileContent;
                }
                else
                {
                    this.LicenseCodeTextBox.Text = ProductLicenseFormRes.LicenseFileError_InvalidFormat;
                }
            }
        }
    }
}
