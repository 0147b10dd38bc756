/*
 * Builds a throwaway SharePoint setup folder holding a viewer api.xml, points
 * SHAREPOINT_SETUP_PATH at it, and checks that DocumentViewerApi.Instance reports the viewer as
 * present with a layouts-relative script URL. The constructor sets the variable before the test
 * reads Instance, and Dispose restores the old value and deletes the folder.
 */
using System;
using System.IO;
using ElriFen.ListManagement.Core.Compatibility.DocumentViewer;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's DocumentViewerApi, which Batch Edit (023) asks whether the document viewer is installed and where
    /// its script is: it reads the viewer's api.xml under the SharePoint setup folder.</summary>
    public class DocumentViewerApiTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so repeated or parallel runs never share
        /// files.
        /// </summary>
        private readonly string setup = Path.Combine(Path.GetTempPath(), "dv-setup-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can restore whatever the process had before, including null.
        /// </summary>
        private readonly string previousSetup = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");

        public DocumentViewerApiTests()
        {
            string service = Path.Combine(setup, "TEMPLATE", "LAYOUTS", "GarriRex.ECM.DocumentViewer", "Service");
            Directory.CreateDirectory(service);
            File.WriteAllText(Path.Combine(service, "api.xml"), "<Api><Script src=\"js/viewer.api.js\" /></Api>");
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setup);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", previousSetup);
            Directory.Delete(setup, true);
        }

        [Fact]
        public void AnInstalledViewerIsFoundWithItsScript()
        {
            DocumentViewerApi viewer = DocumentViewerApi.Instance;

            Assert.True(viewer.Existed);
            Assert.Equal("_layouts/15/GarriRex.ECM.DocumentViewer/js/viewer.api.js", viewer.ScriptUrl);
            // A second read of Instance returns the same object.
            Assert.Same(viewer, DocumentViewerApi.Instance);
        }
    }
}
