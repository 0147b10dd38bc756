/*
 * Keeps at most one splash window in a static field. BeginDisplay creates and paints it.
 * EndDisplay closes it and clears the field, so a later BeginDisplay shows a new one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PackageInstaller
{
    /// <summary>
    /// Small borderless window shown while the package window loads. Program shows it;
    /// PackageForm closes it once it is itself on screen.
    /// </summary>
    public class SplashScreen : Form
    {
        /// <summary>
        /// The window now shown, or null when none is on screen.
        /// </summary>
        private static SplashScreen current;

        private SplashScreen()
        {
            Label loadingLabel = new Label();
            loadingLabel.Dock = DockStyle.Fill;
            loadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            loadingLabel.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            loadingLabel.ForeColor = Color.White;
            loadingLabel.Text = PackageFormRes.Loading;
            this.Controls.Add(loadingLabel);

            this.BackColor = Color.FromArgb(16, 92, 160);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(300, 80);
        }

        public static void BeginDisplay()
        {
            // A second call while a window is shown does nothing.
            if (current == null)
            {
                current = new SplashScreen();
                current.Show();
                // Paints at once, because Program calls this before Application.Run starts the
                // message loop that would otherwise paint the window.
                current.Refresh();
            }
        }

        public static void EndDisplay()
        {
            if (current != null)
            {
                current.Close();
                current = null;
            }
        }
    }
}
