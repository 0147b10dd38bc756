// Stand-in for Microsoft.SharePoint.SPFileVersion, which no registry serves: an earlier version of a file
// (<FileVersion Label Created CreatedBy CheckInComment><Content/></FileVersion>).
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFileVersion
    {
        private readonly SPFile file;
        private readonly XElement xml;

        internal SPFileVersion(SPFile file, XElement xml)
        {
            this.file = file;
            this.xml = xml;
        }

        public SPFile File { get { return file; } }

        public string VersionLabel { get { return SPXml.Get(xml, "Label"); } }

        public int ID
        {
            get
            {
                string[] parts = VersionLabel.Split('.');
                return int.Parse(parts[0]) * 512 + (parts.Length > 1 ? int.Parse(parts[1]) : 0);
            }
        }

        public string CheckInComment { get { return SPXml.Get(xml, "CheckInComment", string.Empty); } }

        public DateTime Created { get { return SPFieldDateTime.ParseDate(SPXml.Get(xml, "Created")) ?? DateTime.MinValue; } }

        public SPUser CreatedBy { get { return new SPFieldUserValue(file.Web, SPXml.Get(xml, "CreatedBy")).User; } }

        public long Size { get { return OpenBinary().LongLength; } }

        public byte[] OpenBinary()
        {
            XElement content = xml.Element("Content");
            return content == null ? new byte[0] : Convert.FromBase64String(content.Value);
        }

        public System.IO.Stream OpenBinaryStream()
        {
            return new System.IO.MemoryStream(OpenBinary(), false);
        }

    }
}
