/*
 * Runs the built PermissionManagerSite.exe under mono with Install, Uninstall or no argument,
 * against an IIS config XML that each test writes to the fixed path where the program looks. The
 * constructor saves any existing file and writes a known config, and Dispose puts the saved text
 * back or deletes the file. Run starts the process, answers its input with a newline and returns
 * what it printed. StoredPassword reads the pass attribute back, so the tests can check both the
 * messages and what the program left in the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>026 run as the installer runs it: a process with Install, Uninstall or no argument.</summary>
    public class PermissionManagerSiteTests : IDisposable
    {
        // The path LoadConfig builds: the common program files folder (empty under Mono) + \PermissionManagement\IISConfig.xml.
        private static readonly string ConfigPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) is string folder && folder.Length > 0 ? folder : "/",
            "PermissionManagement", "IISConfig.xml");

        /// <summary>
        /// Text of a config that existed before the test, or null when there was none; Dispose uses
        /// it to choose between restoring and deleting.
        /// </summary>
        private readonly string backup;

        public PermissionManagerSiteTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            if (File.Exists(ConfigPath))
                backup = File.ReadAllText(ConfigPath);
            // Every test starts from the same six settings, and the pass value written here is
            // what the tests later expect to be kept or masked.
            File.WriteAllText(ConfigPath,
                "<IISConfig><SiteName name=\"PM\"/><SitePort port=\"8090\"/><SitePath path=\"/srv/pm\"/>" +
                "<DomainName name=\"CONTOSO\"/><UserName name=\"svc\"/><UserPass pass=\"secret\"/></IISConfig>");
        }

        public void Dispose()
        {
            if (backup != null)
                File.WriteAllText(ConfigPath, backup);
            else
                File.Delete(ConfigPath);
        }

        private static string Run(string argument)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PermissionManagerSite.exe");
            // The exe path is quoted so a base directory with spaces stays one argument; with an
            // empty argument only a trailing space follows it.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + argument)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all makes mono resolve Windows-style separators and case-insensitive
            // names, which the backslash-joined config path inside the program relies on.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // One newline answers any pause for a key press, and closing stdin afterwards
                // turns any further read into end of input instead of a hang.
                process.StandardInput.Write("\n");
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe buffer cannot stall the
                // child; the 30-second wait then fails the test if the process never exits.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(30000));
                return output;
            }
        }

        private static string StoredPassword()
        {
            var document = new XmlDocument();
            document.Load(ConfigPath);
            // Selects the pass attribute of UserPass; if the element were gone, SelectSingleNode
            // would return null and the Value access would throw.
            return document.SelectSingleNode("IISConfig/UserPass/@pass").Value;
        }

        [Fact]
        public void InstallWithoutIisReportsTheErrorAndBlanksThePassword()
        {
            string output = Run("Install");

            Assert.Contains("Configurate IIS.", output);
            Assert.Contains("Error occurs. Please config IIS manually", output);
            // Without "Done." the install stopped at the error instead of finishing.
            Assert.DoesNotContain("Done.", output);
            // A failed install still replaces the stored password with a mask, so the plain value
            // is no longer in the file.
            Assert.Equal("***", StoredPassword());
        }

        [Fact]
        public void UninstallWithoutIisReportsTheErrorAndKeepsTheConfig()
        {
            string output = Run("Uninstall");

            Assert.Contains("Remove Site.", output);
            Assert.Contains("Error occurs. Please config IIS manually", output);
            // Uninstall leaves the stored password exactly as the constructor wrote it.
            Assert.Equal("secret", StoredPassword());
        }

        [Fact]
        public void NoArgumentConfiguresNothing()
        {
            string output = Run(string.Empty);

            // Trim discards line endings, so any visible text at all fails this check.
            Assert.Equal(string.Empty, output.Trim());
            Assert.Equal("secret", StoredPassword());
        }
    }
}
