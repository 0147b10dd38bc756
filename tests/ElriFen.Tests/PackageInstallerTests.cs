/*
 * Drives the package installer's form as the program starts it. The constructor makes a fresh temp
 * folder the working directory, puts a logo there and opens a farm file with one deployed
 * solution; each test then writes setup.xml with WritePackage before Open creates and shows the
 * form. Checks read the form's labels and install button, and Click selects another product as a
 * mouse click on its title would. Dispose closes the form, restores the working directory and
 * deletes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElriFen.PackageInstaller;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>005 PackageForm as the program starts it: setup.xml in the working folder, the farm from its file.</summary>
    public class PackageInstallerTests : IDisposable
    {
        private const string Installed = "11111111-1111-1111-1111-111111111111";
        private const string NotInstalled = "22222222-2222-2222-2222-222222222222";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDirectory = Environment.CurrentDirectory;
        private PackageForm form;

        public PackageInstallerTests()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            // setup.xml names logo.png as PackageLogo, so a blank 20 by 10 bitmap is written for
            // it.
            using (var logo = new Bitmap(20, 10))
                logo.Save(Path.Combine(folder, "logo.png"));
            string farm = Path.Combine(folder, "farm.xml");
            File.WriteAllText(farm,
                "<Farm><Solutions><Solution Id='" + Installed + "' Name='boost.wsp' Deployed='TRUE' Version='3.0.0.0'/></Solutions></Farm>");
            SPFarm.Open(farm);
        }

        public void Dispose()
        {
            form?.Dispose();
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(folder, true);
        }

        private void WritePackage(params string[] products)
        {
            File.WriteAllText(Path.Combine(folder, "setup.xml"),
                "<Package><PackageTitle>Test Package</PackageTitle><PackageLogo>logo.png</PackageLogo><Products>" +
                string.Concat(products) + "</Products></Package>");
        }

        private static string Product(string title, string solutionId, string setup, string extra = "")
        {
            return "<Product><Title>" + title + "</Title><Discription>About " + title + "</Discription><SolutionId>" +
                   solutionId + "</SolutionId><Setup>" + setup + "</Setup>" + extra + "</Product>";
        }

        /// <summary>A setup program path, relative to the program's folder, whose .config names the solution version.</summary>
        private string SetupWithVersion(string version)
        {
            File.WriteAllText(Path.Combine(folder, "setup.exe.config"),
                "<configuration><appSettings><add key='SolutionVersion' value='" + version + "'/></appSettings></configuration>");
            // Counts the segments of the program's folder, including the empty one before a
            // leading separator: for /opt/app, the segments "", "opt" and "app" give 3.
            int depth = Application.StartupPath.Split(Path.DirectorySeparatorChar).Length;
            // That many ../ climb to the root, with any extra one staying there, and the folder
            // without its leading slash follows, giving a relative path to setup.exe in the temp
            // folder. Only setup.exe.config is written there.
            return string.Concat(Enumerable.Repeat("../", depth)) + folder.TrimStart('/') + "/setup.exe";
        }

        private void Open()
        {
            form = new PackageForm();
            form.Show();
            // DoEvents runs the messages that Show queued, so that work is done before the checks.
            Application.DoEvents();
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches nested controls too; Single fails unless exactly one control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private string ButtonText()
        {
            // The install button shows its text through its one Label child.
            return Find<InstallButton>("InstallLabel").Controls.OfType<Label>().Single().Text;
        }

        private static void Click(ProductListItem item)
        {
            // OnClick is protected on Control, so reflection calls it on the item's title control
            // with a left click, as the mouse would.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(item.TitleControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
        }

        [Fact]
        public void ListsTheProductsOfSetupXmlWithTheirStateInTheFarm()
        {
            WritePackage(Product("Permission Boost", Installed, "boost/setup.exe"),
                         Product("List Transfer", NotInstalled, "transfer/setup.exe"));
            Open();

            Assert.Equal("Test Package", form.Text);
            var items = Find<ProductListControl>("ProductList").AllItems();
            Assert.Equal(new[] { "Permission Boost", "List Transfer" }, items.Select(i => i.Title));
            // The first product is shown at once: installed, and its setup brings no version equal to the farm's.
            Assert.Equal("Permission Boost", Find<Label>("ProductTitleLabel").Text);
            Assert.Equal("About Permission Boost", Find<Label>("ProductDiscriptionLabel").Text);
            Assert.Equal("Upgrade or Uninstall", ButtonText());

            Click(items[1]);
            Assert.Equal("List Transfer", Find<Label>("ProductTitleLabel").Text);
            Assert.Equal("Install", ButtonText());
            Assert.True(Find<InstallButton>("InstallLabel").Enabled);
        }

        [Fact]
        public void SameVersionOffersRepairAndAMissingDependenceDisablesTheButton()
        {
            WritePackage(Product("Permission Boost", Installed, SetupWithVersion("3.0.0.0")),
                         Product("Column Plus", NotInstalled, "plus/setup.exe",
                                 "<MissingDependence>true</MissingDependence><MissingDependenceMessage>Needs Permission Boost</MissingDependenceMessage>"));
            Open();

            Assert.Equal("Repair or Uninstall", ButtonText());
            Assert.Equal("3.0.0.0", Find<Label>("ProductVersionLabel").Text);

            Click(Find<ProductListControl>("ProductList").AllItems()[1]);
            // MissingDependence set to true disables the button and shows its message with a
            // leading asterisk.
            Assert.False(Find<InstallButton>("InstallLabel").Enabled);
            Assert.Equal("*Needs Permission Boost", Find<Label>("MissingDependenceLabel").Text);
        }

        [Fact]
        public void WithoutSetupXmlTheListStaysEmpty()
        {
            Open();

            Assert.Empty(Find<ProductListControl>("ProductList").AllItems());
            // With no setup.xml, the title keeps its placeholder.
            Assert.Equal("[Product Name]", Find<Label>("ProductTitleLabel").Text);
        }
    }
}
