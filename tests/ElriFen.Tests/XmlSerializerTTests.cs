/*
 * Checks that a list of permission levels survives a round trip through XML, both as text and as
 * an XmlNode, and that text with the wrong root element is refused.
 */
using System.Collections.Generic;
using System.Xml;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.Util.Xml;
using Microsoft.SharePoint;
using Xunit;

namespace ElriFen.Tests
{
    public class XmlSerializerTTests
    {
        [Fact]
        public void SettingsRoundTripThroughStringAndNode()
        {
            var levels = new List<PermissionLevelPersistance>
            {
                new PermissionLevelPersistance { Id = 1073741826, Name = "Read", Permissions = SPBasePermissions.ViewListItems | SPBasePermissions.Open },
                new PermissionLevelPersistance { Id = 1073741829, Name = "Full Control", Permissions = SPBasePermissions.FullMask },
            };

            string xml = XmlSerializerT<List<PermissionLevelPersistance>>.Serialize(levels);
            // The flags value must appear as one attribute holding both flag names separated by a
            // space, so Permissions has to serialize as an attribute and by name.
            Assert.Contains("Permissions=\"ViewListItems Open\"", xml);
            List<PermissionLevelPersistance> fromText = XmlSerializerT<List<PermissionLevelPersistance>>.Deserialize(xml);
            XmlNode node = XmlSerializerT<List<PermissionLevelPersistance>>.SerializeToXmlNode(levels);
            List<PermissionLevelPersistance> fromNode = XmlSerializerT<List<PermissionLevelPersistance>>.Deserialize(node);

            // The same assertions run on both copies, so the string and node paths must give
            // identical results, including list order.
            foreach (var copy in new[] { fromText, fromNode })
            {
                Assert.Equal(2, copy.Count);
                Assert.Equal("Full Control", copy[1].Name);
                Assert.Equal(SPBasePermissions.ViewListItems | SPBasePermissions.Open, copy[0].Permissions);
                Assert.Equal(1073741829, copy[1].Id);
            }
        }

        [Fact]
        public void TextOfAnotherRootIsRefused()
        {
            // The expected root element for a single PermissionLevelPersistance is not Other, so
            // deserializing must throw instead of returning a default object.
            Assert.Throws<System.InvalidOperationException>(() =>
                XmlSerializerT<PermissionLevelPersistance>.Deserialize("<Other Id=\"1\" />"));
        }
    }
}
