// Stand-in for Microsoft.SharePoint.WebControls, which no registry serves.
namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid = 0, Display = 1, Edit = 2, New = 3 }
}
