// Stand-in for Microsoft.SharePoint.Administration.SPServer, which no registry serves: the server's role in the farm,
// for the web services setup (025), which installs on the web front ends. Farm file: the Role attribute of
// <Server Id Name Address Role="WebFrontEnd|Application|SingleServer"> (a server without it is a single server).
namespace Microsoft.SharePoint.Administration
{
    public partial class SPServer
    {
        public SPServerRole Role { get { return SecurityXml.GetEnum(Xml, "Role", SPServerRole.SingleServer); } }
    }

    public enum SPServerRole { Invalid = 0, WebFrontEnd = 1, Application = 2, SingleServer = 3 }
}
