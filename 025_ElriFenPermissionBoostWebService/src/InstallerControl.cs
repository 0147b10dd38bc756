using System.Windows.Forms;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// Base of every wizard page. InstallerForm shows one page at a time in its content panel: it
    /// calls Close on the page it leaves and Open on the page it shows.
    /// </summary>
    public class InstallerControl : UserControl
    {
        private string title = string.Empty;

        /// <summary>
        /// Shown in the form's title band while the page is open.
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>
        /// The wizard the page is shown in.
        /// </summary>
        public InstallerForm Form
        {
            get { return this.ParentForm as InstallerForm; }
        }

        /// <summary>
        /// Called after the page is put in the form and Back and Next are set from its position.
        /// </summary>
        protected internal virtual void Open(InstallOptions options)
        {
        }

        /// <summary>
        /// Called when the wizard moves to another page.
        /// </summary>
        protected internal virtual void Close(InstallOptions options)
        {
        }

        /// <summary>
        /// Cancel (or Close, on the last page) pressed: the wizard closes.
        /// </summary>
        protected internal virtual void RequestCancel()
        {
            this.Form.Close();
        }
    }
}
