// Stand-in for Microsoft.SharePoint.Administration.SPIisSettings, which no registry serves: the IIS settings of a
// web application in one zone (<IisSettings Zone Path MembershipProvider RoleProvider> under <WebApplication>).
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPIisSettings
    {
        internal SPIisSettings(XElement xml, string url)
        {
            Xml = xml;
            this.url = url;
        }

        readonly string url;

        internal XElement Xml { get; }

        /// <summary>The zone's binding: its Port attribute, else the port of the zone's URL.</summary>
        public System.Collections.ObjectModel.Collection<SPServerBinding> ServerBindings
        {
            get
            {
                System.Uri uri;
                System.Uri.TryCreate(url ?? string.Empty, System.UriKind.Absolute, out uri);
                var binding = new SPServerBinding { Port = SecurityXml.GetInt(Xml, "Port", uri == null ? 80 : uri.Port) };
                return new System.Collections.ObjectModel.Collection<SPServerBinding> { binding };
            }
        }

        internal DirectoryInfo Path
        {
            get
            {
                string path = SecurityXml.Get(Xml, "Path");
                return string.IsNullOrEmpty(path) ? null : new DirectoryInfo(path);
            }
        }

        /// <summary>The forms authentication providers of the zone, or null when it uses none.</summary>
        public SPFormsAuthenticationProvider FormsClaimsAuthenticationProvider
        {
            get { return SecurityXml.Get(Xml, "MembershipProvider") == null ? null : new SPFormsAuthenticationProvider(Xml); }
        }
    }

    public partial class SPServerBinding
    {
        public int Port { get; set; }
    }

    public partial class SPFormsAuthenticationProvider
    {
        readonly XElement xml;

        internal SPFormsAuthenticationProvider(XElement xml) { this.xml = xml; }

        public string RoleProvider { get { return SecurityXml.Get(xml, "RoleProvider"); } }
    }
}
