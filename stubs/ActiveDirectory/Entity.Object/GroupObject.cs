// Stand-in for GarriRex.ActiveDirectory.Entity.Object.GroupObject: a directory group.
using System;
using System.Xml.Linq;
using GarriRex.ActiveDirectory.Core;

namespace GarriRex.ActiveDirectory.Entity.Object
{
    public class GroupObject : IDisposable
    {
        private GroupObject(XElement entry)
        {
            Name = (string)entry.Attribute("Name");
        }

        public string Name { get; private set; }

        /// <summary>The group with this SID, or null when the directory has none.</summary>
        public static GroupObject FindOneBySid(IADOperator adOperator, string sid)
        {
            XElement entry = Directory.FindBySid(adOperator, "Group", sid);
            return entry != null ? new GroupObject(entry) : null;
        }

        public void Dispose()
        {
        }
    }
}
