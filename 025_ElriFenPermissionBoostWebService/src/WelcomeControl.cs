namespace ElriFen.PermissionBoost.WebServicesSetup
{
    using System;

    using ElriFen.PermissionBoost.WebServicesSetup.Properties;
    using ElriFen.CommonResources;

    /// <summary>
    /// Utilized to provide the web services installer with a WelcomeScreen.
    /// </summary>
    public partial class WelcomeControl : InstallerControl
    {
        /// <summary>
        /// Initializes the WelcomeControl.
        /// </summary>
        public WelcomeControl()
        {
            this.InitializeComponent();
            // Text is set at construction and again on Load, so it is in place before the first
            // display.
            this.SetResource();
        }

        private void WelcomeControl_Load(object sender, EventArgs e)
        {
            this.SetResource();
        }

        /// <summary>
        /// Sets the resource string for this Control
        /// </summary>
        private void SetResource()
        {
            this.WelcomeTopLabel.Text = CommonUIString.WelcomeControl_TopTitle;
            // The bottom label's designer text is never shown.
            this.WelcomeButtomLabel.Visible = false;
        }
    }
}
