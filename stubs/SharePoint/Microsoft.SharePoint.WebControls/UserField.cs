// Stand-in for Microsoft.SharePoint.WebControls.UserField, which no registry serves:
// the rendering control of a person or group field (the shared field control behaviour).
namespace Microsoft.SharePoint.WebControls
{
    public partial class UserField : BaseFieldControl
    {
    }
}
