/*
 * Wizard host form that shows one InstallerControl page at a time from an ordered page list, which
 * the pages may extend while they are open. Next and Back move an index through the list.
 * ReplaceContentControl closes the current page, sets default Back and Next states from the
 * position, then docks, titles and opens the new page, which can override those states. Pages
 * share the Operation value and the exposed buttons to read the running operation and drive
 * navigation. Optional prerequisite checks can block Next.
 */
using ElriFen.CommonResources;
using ElriFen.PermissionBoost.WebServicesSetup.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    public partial class InstallerForm : Form
    {
        private readonly InstallerControlList contentControls;
        private readonly InstallOptions options;
        private InstallOperation operation;
        private InstallerControl currentContentControl;
        /// <summary>
        /// Starts at 0, matching the page that Load opens. Next and Back change it by one before
        /// each replacement.
        /// </summary>
        private int currentContentControlIndex;
        /// <summary>
        /// When set, every Next click runs the matching prerequisite check before advancing, and a
        /// failed check stops the wizard in place.
        /// </summary>
        public bool CheckMSFWA = false;
        public bool CheckPermisson3Installed = false;

        public InstallerControlList ContentControls
        {
            get { return this.contentControls; }
        }

        public Button AbortButton
        {
            get { return this.cancelButton; }
        }

        public Button BackButton
        {
            get { return this.backButton; }
        }

        public Button NextButton
        {
            get { return this.nextButton; }
        }

        public InstallOperation Operation
        {
            get { return this.operation; }
            set { this.operation = value; }
        }

        public InstallerForm()
        {
            this.contentControls = new InstallerControlList();
            this.options = new InstallOptions();

            InitializeComponent();
        }

        /// <summary>
        /// Called when the page loads.
        /// </summary>
        private void InstallerForm_Load(object sender, EventArgs e)
        {
            this.LogoPictureBox.BackgroundImage = Resources.InstallLogo;

            SetResource();

            // Shows the first page; index 0 leaves Back disabled.
            ReplaceContentControl(0);
        }

        /// <summary>
        /// Set resource.
        /// </summary>
        private void SetResource()
        {
            this.VendorLabel.Text = CommonUIString.InstallerForm_VendorText;
            this.BackButton.Text = CommonUIString.ButtonText_Back;
            this.NextButton.Text = CommonUIString.ButtonText_Next;
            this.cancelButton.Text = CommonUIString.ButtonText_Cancel;
        }

        /// <summary>
        /// Only IOException, which includes a missing file, becomes null. Any other exception from
        /// Image.FromFile reaches the caller.
        /// </summary>
        private Image LoadImage(string filename)
        {
            try
            {
                return Image.FromFile(filename);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private void ReplaceContentControl(int index)
        {
            // Close runs on the outgoing page before the new one opens, and every page receives
            // the same options object.
            if (this.currentContentControl != null)
            {
                currentContentControl.Close(this.options);
            }

            // Index 0 is checked first, so a one-page list keeps Next enabled. With three pages,
            // index 2 gives Back on and Next off, and index 1 turns both on. The page's Open below
            // runs afterwards and may change these states.
            if (index == 0)
            {
                this.backButton.Enabled = false;
                this.NextButton.Enabled = true;
            }
            else if (index == this.contentControls.Count - 1)
            {
                this.backButton.Enabled = true;
                this.NextButton.Enabled = false;
            }
            else
            {
                this.backButton.Enabled = true;
                this.NextButton.Enabled = true;
            }

            InstallerControl replacingControl = this.contentControls[index];

            replacingControl.Dock = DockStyle.Fill;
            this.TitleLabel.Text = replacingControl.Title;

            // Clearing the panel first keeps exactly one page docked in the content area.
            this.ContentPanel.Controls.Clear();
            this.ContentPanel.Controls.Add(replacingControl);
            replacingControl.Open(options);

            this.currentContentControl = replacingControl;
        }

        #region Private Methods

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Once a page is shown, cancel goes to that page's RequestCancel instead of exiting
            // here.
            if (this.currentContentControl != null)
            {
                this.currentContentControl.RequestCancel();                
            }
            else
            {
                Application.Exit();
            }
        }

        private void PreviousButton_Click(object sender, EventArgs e)
        {
            this.currentContentControlIndex--;
            ReplaceContentControl(this.currentContentControlIndex);
        }

        #endregion

        public void NextButton_Click(object sender, EventArgs e)
        {
            if (CheckMSFWA)
            {
                if (!PrerequsitesChecker.IsMSFWAInstalled())
                {
                    MessageBox.Show(CommonUIString.NoSharePointInstallErrorMessage,
                        CommonUIString.Warning_Caption,
                        MessageBoxButtons.OK);
                    // Both buttons are turned off and the index stays unchanged, so the user
                    // remains on the current page with only cancel available.
                    BackButton.Enabled = false;
                    NextButton.Enabled = false;
                    return;
                }
            }

            if (CheckPermisson3Installed)
            {
                string errorMessage = string.Empty;
                // The checker supplies the text shown when this check fails.
                bool isPermissoinUpgraded = PrerequsitesChecker.IsPermissionUpgradedTo3(out errorMessage);         
                if (!isPermissoinUpgraded)
                {
                    MessageBox.Show(errorMessage,
                        CommonUIString.Warning_Caption,
                        MessageBoxButtons.OK);
                    BackButton.Enabled = false;
                    NextButton.Enabled = false;
                    return;
                }
            }
            
            currentContentControlIndex++;
            ReplaceContentControl(currentContentControlIndex);
        }

        /// <summary>
        /// Lets a page replace the title that ReplaceContentControl copied from its Title.
        /// </summary>
        public void SetTitle(string title)
        {
            this.TitleLabel.Text = title;
        }
    }
}
