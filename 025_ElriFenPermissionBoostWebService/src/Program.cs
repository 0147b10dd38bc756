using System;
using System.Windows.Forms;
using Microsoft.SharePoint.Administration;

using ElriFen.CommonResources;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(CreateWizard());
        }

        /// <summary>
        /// The welcome page, then the upgrade-or-remove page when a server of the farm has the web
        /// services, else the confirm page (with the prerequisites checked on each Next).
        /// </summary>
        public static InstallerForm CreateWizard()
        {
            InstallerForm form = new InstallerForm();
            form.ContentControls.Add(new WelcomeControl { Title = CommonUIString.Title_Welcome });
            if (IsServiceInstalled())
            {
                form.ContentControls.Add(new UpgradeControl { Title = CommonUIString.Title_Upgrade });
            }
            else
            {
                form.CheckMSFWA = true;
                form.CheckPermisson3Installed = true;
                form.ContentControls.Add(new ConfirmControl { Title = CommonUIString.Title_Confirm });
            }
            return form;
        }

        private static bool IsServiceInstalled()
        {
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                if (server.Properties[ProjectGlobal.ServiceKey] != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
