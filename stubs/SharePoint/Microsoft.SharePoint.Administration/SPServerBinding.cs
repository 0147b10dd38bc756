// Stand-in for Microsoft.SharePoint.Administration.SPServerBinding, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public partial class SPServerBinding
    {
        internal SPServerBinding(string hostHeader, int port)
        {
            HostHeader = hostHeader;
            Port = port;
        }

        public string HostHeader { get; private set; }

        public int Port { get; private set; }
    }
}
