/*
 * Puts the splash window up before PackageForm is built, then runs the message loop on that form.
 */
using System;
using System.Windows.Forms;

namespace ElriFen.PackageInstaller
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            SplashScreen.BeginDisplay();
            Application.Run(new PackageForm());
        }
    }
}
