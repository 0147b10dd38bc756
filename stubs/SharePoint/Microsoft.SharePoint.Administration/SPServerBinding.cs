// Stand-in for Microsoft.SharePoint.Administration.SPServerBinding, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public partial class SPServerBinding
    {
        internal SPServerBinding(int port)
        {
            Port = port;
        }

        public int Port { get; private set; }
    }
}
