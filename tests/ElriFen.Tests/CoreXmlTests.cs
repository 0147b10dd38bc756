/*
 * Round-trips a SerializableDictionary of permission-level records through XmlSerializerT. The
 * checks cover the generated XML's item and key layout, the order of the keys, the restored values
 * and an empty dictionary.
 */
using System.Linq;
using System.Xml.Linq;
using ElriFen.Core.Collection;
using ElriFen.Core.Xml;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using Microsoft.SharePoint;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>ElriFen.Core.Xml.XmlSerializerT as 021 stores its filter settings: a SerializableDictionary to text and back.</summary>
    public class CoreXmlTests
    {
        [Fact]
        public void DictionaryOfSettingsRoundTripsThroughText()
        {
            // Two entries are added in this order; the assertions below expect the same order both
            // in the XML and in the restored keys.
            var levels = new SerializableDictionary<string, PermissionLevelPersistance>
            {
                { "read", new PermissionLevelPersistance { Id = 1073741826, Name = "Read", Permissions = SPBasePermissions.ViewListItems | SPBasePermissions.Open } },
                { "full", new PermissionLevelPersistance { Id = 1073741829, Name = "Full Control", Permissions = SPBasePermissions.FullMask } },
            };

            string xml = XmlSerializerT.Serialize(levels);
            // Deserialize is called here as an extension on the string, and below as a static
            // method on XmlSerializerT.
            var copy = xml.Deserialize<SerializableDictionary<string, PermissionLevelPersistance>>();

            // Each entry becomes an item element under the root, with its key in a child key
            // element.
            Assert.Equal(new[] { "read", "full" }, XElement.Parse(xml).Elements("item").Select(i => i.Element("key").Value));
            Assert.Equal(new[] { "read", "full" }, copy.Keys);
            Assert.Equal("Full Control", copy["full"].Name);
            Assert.Equal(SPBasePermissions.ViewListItems | SPBasePermissions.Open, copy["read"].Permissions);
            // An empty dictionary serializes and restores to an empty one rather than failing.
            Assert.Empty(XmlSerializerT.Deserialize<SerializableDictionary<string, PermissionLevelPersistance>>(
                XmlSerializerT.Serialize(new SerializableDictionary<string, PermissionLevelPersistance>())));
        }
    }
}
