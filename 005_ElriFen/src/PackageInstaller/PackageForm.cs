/*
 * Shows the borderless installer window. On load it reads setup.xml, lists each product and
 * selects the first one. Clicking a product title fills the detail labels, then asks
 * SharePointUtility whether that solution is installed and at which version to pick the action
 * button's caption and size. Clicking the action button finds the matching Product, may ask for
 * confirmation and starts the setup program from the application folder. selectedItem links the
 * two clicks, and the top HEADERHEIGHT pixels serve as a handle for dragging the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ElriFen.PackageInstaller
{
    public class PackageForm : Form
    {
        /// <summary>
        /// This is a relative path, so File.OpenText resolves it against the process's current
        /// directory, not the executable's folder.
        /// </summary>
        private const string PACKAGE = "setup.xml";
        private Package package;

        /// <summary>
        /// Set only at the end of TitleControl_Click. It stays null until a product has been shown,
        /// which makes the install click do nothing.
        /// </summary>
        private ProductListItem selectedItem;

        private Label ProductDiscriptionLabel;
        private Label ProductTitleLabel;
        private Label ComponentTitleLabel;
        private ProductListControl ProductList;
        private Label PackageTitleLabel;
        private Label ProductVersionLabel;
        private InstallButton InstallLabel;
        private CloseButton closeButton1;
        private PictureBox pictureBox1;
        private Label MissingDependenceLabel;

        private System.ComponentModel.IContainer components = null;

        #region DLL Import
        [DllImport("User32", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern int LockWindowUpdate(IntPtr hwndLock);
        #endregion

        private bool drag = false;
        private Point startLocation = new Point();
        /// <summary>
        /// A left mouse-down in client rows above this Y starts a window drag.
        /// </summary>
        private const int HEADERHEIGHT = 112;

        #region Constructors

        /// <summary>
        /// Double buffering, with all painting done in WM_PAINT, cuts flicker of the stretched
        /// background. UpdateStyles applies the flags at once.
        /// </summary>
        public PackageForm()
        {
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint
                , true);
            this.UpdateStyles();

            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// OnShown runs after OnLoad, so the splash screen stays up while the package is read and
        /// the list is filled.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            SplashScreen.EndDisplay();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            package = LoadPackageSettings();
            // When setup.xml cannot be read or parsed, package is null and the form keeps its
            // designer placeholder text with an empty product list.
            if (package != null)
            {
                this.Text = package.PackageTitle;
                this.pictureBox1.Image = new Bitmap(package.PackageLogo);
                ComponentTitleLabel.Text = PackageFormRes.ComponentTitleLabel;

                FillProductList(package.Products);

                ClickFirstListItem();
            }
        }

        /// <summary>
        /// Handles clicks on any item's title label: sender is that label, and its parent is the
        /// ProductListItem. Only left mouse clicks pass, and ClickFirstListItem supplies a
        /// synthetic one.
        /// </summary>
        private void TitleControl_Click(object sender, EventArgs e)
        {
            if (IsLeftButtonClick(e))
            {
                Label label = sender as Label;
                ProductListItem item = label.Parent as ProductListItem;

                this.ProductDiscriptionLabel.Text = item.Discription;
                this.ProductTitleLabel.Text = item.Title;
                // A product with a missing dependence shows its message with an asterisk in front
                // and disables the action button.
                if (item.ProductInfo.MissingDependence)
                {
                    this.MissingDependenceLabel.Text = string.Format("*{0}", item.ProductInfo.MissingDependenceMessage);
                    this.InstallLabel.Enabled = false;
                }
                else
                {
                    this.MissingDependenceLabel.Text = string.Empty;
                    this.InstallLabel.Enabled = true;
                }
                string version = SolutionConfigUtility.GetSolutionVersion(this.GetSetupFullName(item.SetupFileName));
                this.ProductVersionLabel.Text = version;
                // re-adjust location of product version label
                int newX = this.ProductTitleLabel.Location.X + this.ProductTitleLabel.Width;
                // With the designer sizes (title at 314,165 and 203×32, version label 13 high)
                // this gives (517, 182): just right of the title and 2 pixels above its bottom
                // edge. The title auto-sizes, so X follows its text width.
                int newY = this.ProductTitleLabel.Location.Y + this.ProductTitleLabel.Height - this.ProductVersionLabel.Height - 2;

                this.ProductVersionLabel.Location = new Point(newX, newY);


                string action = string.Empty;
                ImageButtonSize size = ImageButtonSize.Small;
                // If the solution is installed at the same version string as the setup file, the
                // caption is repair/uninstall; any other installed version gives
                // upgrade/uninstall. Both use the large button; otherwise the small Install button
                // is shown. Versions are compared as exact strings.
                if (SharePointUtility.IsSolutionInstalled(item.SolutionId))
                {
                    if (SharePointUtility.GetInstalledSolutionVersion(item.SolutionId) == version)
                    {
                        action = PackageFormRes.RepairOrUninstall;
                    }
                    else
                    {
                        action = PackageFormRes.UpgradeOrUninstall;
                    }

                    size = ImageButtonSize.Large;
                }
                else
                {
                    action = PackageFormRes.Install;
                    size = ImageButtonSize.Small;
                }

                this.InstallLabel.Reset(action, size);

                this.selectedItem = item;
            }
        }

        private void InstallLabel_Click(object sender, EventArgs e)
        {
            if (IsLeftButtonClick(e) && this.selectedItem != null)
            {
                // Install the prodcut.
                Product product = package.Products.Find(p => p.Title.Equals(this.selectedItem.Title, StringComparison.OrdinalIgnoreCase));
                // List.Find returns the first product whose title matches case-insensitively, so
                // titles need to be distinct. The found product only decides confirmation, while
                // the setup path comes from selectedItem.
                if (product != null)
                {
                    // An installed solution uses the uninstall message, otherwise the install
                    // message. An empty message skips the dialog, and Cancel returns before
                    // anything starts.
                    if (SharePointUtility.IsSolutionInstalled(product.SolutionId))
                    {
                        if (!string.IsNullOrEmpty(product.UnInstallConfirmMessage))
                        {
                            if (ShowConfirmDialog(product.UnInstallConfirmMessage) == DialogResult.Cancel)
                            {
                                return;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(product.InstallConfirmMessage))
                    {
                        if (ShowConfirmDialog(product.InstallConfirmMessage) == DialogResult.Cancel)
                        {
                            return;
                        }
                    }

                    string fileName = GetSetupFullName(this.selectedItem.SetupFileName);
                    // The working directory is the text before the last directory separator.
                    // GetSetupFullName always inserts one.
                    string workingDirectory = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar));

                    RunSetup(fileName, workingDirectory);
                }
            }
        }

        private DialogResult ShowConfirmDialog(string message)
        {
            // Replaces the literal text backslash-r-backslash-n, as written in the XML, with a
            // real line break.
            message = message.Replace("\\r\\n", Environment.NewLine);
            return MessageBox.Show(message, "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
        }

        private void InstallForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Any other mouse-down, including a left press below the header, cancels a drag.
            if (this.IsLeftButtonClick(e) && e.Y < PackageForm.HEADERHEIGHT)
            {
                this.startLocation = e.Location;
                this.drag = true;
                this.Cursor = Cursors.SizeAll;
            }
            else
            {
                this.drag = false;
                this.Cursor = Cursors.Default;
            }
        }

        private void InstallForm_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.IsLeftButtonClick(e) && this.drag)
            {
                this.drag = false;
                this.Cursor = Cursors.Default;
            }
        }

        private void InstallForm_Deactivate(object sender, EventArgs e)
        {
            // Losing focus ends the drag, so a mouse-up that arrives elsewhere cannot leave the
            // form following the pointer.
            this.drag = false;
            this.Cursor = Cursors.Default;
        }

        private void InstallForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.IsLeftButtonClick(e) && this.drag)
            {
                // e is client-relative and the form moves with the pointer, so startLocation stays
                // the grab point. Grabbing at (50,20) and moving to (60,25) shifts the form by
                // (10,5).
                int newX = this.Location.X + e.X - this.startLocation.X;
                int newY = this.Location.Y + e.Y - this.startLocation.Y;
                this.Location = new Point(newX, newY);
            }
        }

        /// <summary>
        /// Plain EventArgs, for example from a click not made with the mouse, return false.
        /// </summary>
        private bool IsLeftButtonClick(EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;

            return me != null && me.Button == MouseButtons.Left;
        }

        /// <summary>
        /// Joins the executable's folder and the setup entry with one separator. Text after the
        /// name, such as " /q", stays attached for RunSetup to split off.
        /// </summary>
        private string GetSetupFullName(string setup)
        {
            return string.Format("{0}{1}{2}"
                , Application.StartupPath, Path.DirectorySeparatorChar, setup);
        }

        /// <summary>
        /// Selects item 0 and calls the title handler directly with a left-button MouseEventArgs so
        /// its left-click check passes. An empty list leaves the detail labels untouched.
        /// </summary>
        private void ClickFirstListItem()
        {
            List<ProductListItem> items = this.ProductList.AllItems();
            if (items.Count > 0)
            {
                ProductListItem item = items[0];
                if (item != null)
                {
                    item.Select();
                    MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                    this.TitleControl_Click(item.TitleControl, me);
                }
            }
        }

        private void RunSetup(string fileName, string workingDirectory)
        {
            string arguments = string.Empty;
            // Everything from the first '/' becomes the argument string, and the text before it,
            // trimmed, becomes the executable. So "setup.exe /q" under the startup path starts
            // setup.exe with "/q".
            if (fileName.IndexOf("/") > 0)
            {
                arguments = fileName.Substring(fileName.IndexOf("/"));
                fileName = fileName.Substring(0, fileName.IndexOf("/"));
                fileName = fileName.Trim();
            }

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = fileName;
            if (!string.IsNullOrEmpty(arguments))
            {
                startInfo.Arguments = arguments;
            }

            startInfo.WorkingDirectory = workingDirectory;

            // A Win32Exception from starting the process, such as a missing file, is swallowed, so
            // the click then has no visible effect.
            try
            {
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }

        }

        /// <summary>
        /// Creates one ProductListItem per product in list order and hooks its title label to
        /// TitleControl_Click. Each item keeps its Product in ProductInfo for the dependence check.
        /// </summary>
        private void FillProductList(List<Product> products)
        {
            foreach (Product product in products)
            {
                ProductListItem item = new ProductListItem();
                item.ProductInfo = product;
                item.Title = product.Title;
                item.Discription = product.Discription;
                item.SolutionId = product.SolutionId;
                item.SetupFileName = product.Setup;

                item.TitleControl.Click += new EventHandler(this.TitleControl_Click);

                this.ProductList.Controls.Add(item);
            }
        }

        /// <summary>
        /// Any exception, whether a missing file, an I/O error or bad XML, is swallowed and yields
        /// null, which OnLoad treats as nothing to show.
        /// </summary>
        private Package LoadPackageSettings()
        {
            Package package = null;

            try
            {
                using (TextReader reader = File.OpenText(PACKAGE))
                {
                    package = Package.LoadFromXml(reader.ReadToEnd());
                }
            }
            catch
            {
            }

            return package;
        }

        private void SetRedraw(IntPtr handle, bool on)
        {
            const int WM_SETREDRAW = 11; // Stop/allow redrawing messages
            // WM_SETREDRAW with wParam 1 allows repainting and 0 suspends it.
            SendMessage(handle, WM_SETREDRAW, on ? 1 : 0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 900×556 borderless layout, with minimum and maximum size equal. It
        /// wires the form's mouse and Deactivate handlers used for dragging, and InstallLabel.Click
        /// to the install handler. Pixels painted SeaGreen become see-through via TransparencyKey.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageForm));
            this.PackageTitleLabel = new System.Windows.Forms.Label();
            this.ProductTitleLabel = new System.Windows.Forms.Label();
            this.ProductVersionLabel = new System.Windows.Forms.Label();
            this.ProductDiscriptionLabel = new System.Windows.Forms.Label();
            this.ComponentTitleLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.MissingDependenceLabel = new System.Windows.Forms.Label();
            this.closeButton1 = new ElriFen.PackageInstaller.CloseButton();
            this.InstallLabel = new ElriFen.PackageInstaller.InstallButton();
            this.ProductList = new ElriFen.PackageInstaller.ProductListControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // PackageTitleLabel
            // 
            this.PackageTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.PackageTitleLabel.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PackageTitleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(254)))));
            this.PackageTitleLabel.Location = new System.Drawing.Point(865, 38);
            this.PackageTitleLabel.Name = "PackageTitleLabel";
            this.PackageTitleLabel.Size = new System.Drawing.Size(23, 50);
            this.PackageTitleLabel.TabIndex = 4;
            this.PackageTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.PackageTitleLabel.UseCompatibleTextRendering = true;
            // 
            // ProductTitleLabel
            // 
            this.ProductTitleLabel.AutoSize = true;
            this.ProductTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProductTitleLabel.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProductTitleLabel.ForeColor = System.Drawing.Color.Black;
            this.ProductTitleLabel.Location = new System.Drawing.Point(314, 165);
            this.ProductTitleLabel.Name = "ProductTitleLabel";
            this.ProductTitleLabel.Size = new System.Drawing.Size(203, 32);
            this.ProductTitleLabel.TabIndex = 3;
            this.ProductTitleLabel.Text = "[Product Name]";
            this.ProductTitleLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // ProductVersionLabel
            // 
            this.ProductVersionLabel.AutoSize = true;
            this.ProductVersionLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProductVersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProductVersionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(92)))), ((int)(((byte)(160)))));
            this.ProductVersionLabel.Location = new System.Drawing.Point(656, 132);
            this.ProductVersionLabel.Name = "ProductVersionLabel";
            this.ProductVersionLabel.Size = new System.Drawing.Size(88, 13);
            this.ProductVersionLabel.TabIndex = 8;
            this.ProductVersionLabel.Text = "[Product Version]";
            this.ProductVersionLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.ProductVersionLabel.Visible = false;
            // 
            // ProductDiscriptionLabel
            // 
            this.ProductDiscriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProductDiscriptionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProductDiscriptionLabel.ForeColor = System.Drawing.Color.Black;
            this.ProductDiscriptionLabel.Location = new System.Drawing.Point(318, 202);
            this.ProductDiscriptionLabel.Name = "ProductDiscriptionLabel";
            this.ProductDiscriptionLabel.Size = new System.Drawing.Size(548, 231);
            this.ProductDiscriptionLabel.TabIndex = 1;
            this.ProductDiscriptionLabel.Text = "[Product Discription]";
            this.ProductDiscriptionLabel.UseCompatibleTextRendering = true;
            // 
            // ComponentTitleLabel
            // 
            this.ComponentTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.ComponentTitleLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComponentTitleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(200)))), ((int)(((byte)(240)))));
            this.ComponentTitleLabel.Location = new System.Drawing.Point(22, 244);
            this.ComponentTitleLabel.Name = "ComponentTitleLabel";
            this.ComponentTitleLabel.Size = new System.Drawing.Size(188, 17);
            this.ComponentTitleLabel.TabIndex = 5;
            this.ComponentTitleLabel.Text = "[Components]";
            this.ComponentTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ComponentTitleLabel.UseCompatibleTextRendering = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Location = new System.Drawing.Point(303, 22);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(551, 74);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            // 
            // MissingDependenceLabel
            // 
            this.MissingDependenceLabel.BackColor = System.Drawing.Color.Transparent;
            this.MissingDependenceLabel.ForeColor = System.Drawing.Color.Red;
            this.MissingDependenceLabel.Location = new System.Drawing.Point(315, 433);
            this.MissingDependenceLabel.Name = "MissingDependenceLabel";
            this.MissingDependenceLabel.Size = new System.Drawing.Size(531, 27);
            this.MissingDependenceLabel.TabIndex = 12;
            // 
            // closeButton1
            // 
            this.closeButton1.BackColor = System.Drawing.Color.Transparent;
            this.closeButton1.Image = ((System.Drawing.Image)(resources.GetObject("closeButton1.Image")));
            this.closeButton1.Location = new System.Drawing.Point(862, 1);
            this.closeButton1.Name = "closeButton1";
            this.closeButton1.Size = new System.Drawing.Size(37, 28);
            this.closeButton1.TabIndex = 10;
            // 
            // InstallLabel
            // 
            this.InstallLabel.BackColor = System.Drawing.Color.Transparent;
            this.InstallLabel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("InstallLabel.BackgroundImage")));
            this.InstallLabel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.InstallLabel.ButtonSize = ElriFen.PackageInstaller.ImageButtonSize.Small;
            this.InstallLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InstallLabel.ForeColor = System.Drawing.Color.White;
            this.InstallLabel.Location = new System.Drawing.Point(320, 463);
            this.InstallLabel.Name = "InstallLabel";
            this.InstallLabel.Size = new System.Drawing.Size(156, 31);
            this.InstallLabel.TabIndex = 9;
            this.InstallLabel.Click += new System.EventHandler(this.InstallLabel_Click);
            // 
            // ProductList
            // 
            this.ProductList.BackColor = System.Drawing.Color.Transparent;
            this.ProductList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ProductList.Location = new System.Drawing.Point(1, 278);
            this.ProductList.Name = "ProductList";
            this.ProductList.Size = new System.Drawing.Size(261, 266);
            this.ProductList.TabIndex = 6;
            // 
            // PackageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = global::ElriFen.PackageInstaller.Properties.Resources.background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(900, 556);
            this.ControlBox = false;
            this.Controls.Add(this.MissingDependenceLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.closeButton1);
            this.Controls.Add(this.PackageTitleLabel);
            this.Controls.Add(this.InstallLabel);
            this.Controls.Add(this.ProductTitleLabel);
            this.Controls.Add(this.ProductVersionLabel);
            this.Controls.Add(this.ProductDiscriptionLabel);
            this.Controls.Add(this.ProductList);
            this.Controls.Add(this.ComponentTitleLabel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(900, 556);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(900, 556);
            this.Name = "PackageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "[Package Title]";
            this.TransparencyKey = System.Drawing.Color.SeaGreen;
            this.Deactivate += new System.EventHandler(this.InstallForm_Deactivate);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.InstallForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.InstallForm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.InstallForm_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
