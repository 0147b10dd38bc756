using System;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// One product of setup.xml: its text, the SharePoint solution that shows whether it is
    /// installed, and the setup program (relative to the package folder) that installs it.
    /// </summary>
    public class Product
    {
        private string title = string.Empty;
        private string discription = string.Empty;
        private Guid solutionId = Guid.Empty;
        private string setup = string.Empty;
        private string installConfirmMessage = string.Empty;
        private string unInstallConfirmMessage = string.Empty;
        private bool missingDependence = false;
        private string missingDependenceMessage = string.Empty;

        public Product()
        {

        }

        #region Properties

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Discription
        {
            get { return discription; }
            set { discription = value; }
        }

        public Guid SolutionId
        {
            get { return solutionId; }
            set { solutionId = value; }
        }

        /// <summary>
        /// Setup program, with any arguments after a "/".
        /// </summary>
        public string Setup
        {
            get { return setup; }
            set { setup = value; }
        }

        public string InstallConfirmMessage
        {
            get { return installConfirmMessage; }
            set { installConfirmMessage = value; }
        }

        public string UnInstallConfirmMessage
        {
            get { return unInstallConfirmMessage; }
            set { unInstallConfirmMessage = value; }
        }

        /// <summary>
        /// Set by the package when the product needs something the package does not bring; its
        /// install button is then disabled and MissingDependenceMessage shown.
        /// </summary>
        public bool MissingDependence
        {
            get { return missingDependence; }
            set { missingDependence = value; }
        }

        public string MissingDependenceMessage
        {
            get { return missingDependenceMessage; }
            set { missingDependenceMessage = value; }
        }
        #endregion
    }
}
