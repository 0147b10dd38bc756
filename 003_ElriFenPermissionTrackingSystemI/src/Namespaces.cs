// Namespaces that 027 imports from the interfaces and in which no type of the first commit lives.
namespace ElriFen.PermissionTracking.SystemInterface.BLL.CloneAccountPermissionModule
{
}

namespace ElriFen.PermissionTracking.SystemInterface.Framework
{
}

namespace ElriFen.PermissionTracking.SystemInterface.PermissionModule
{
}

namespace ElriFen.PermissionTracking.SystemInterface.SecurableObjectModule
{
}

namespace ElriFen.PermissionTracking.SystemInterface.ItemPermissionTrackingModule
{
}

namespace ElriFen.PermissionTracking.SystemInterface.SharePointObjectModule
{
}
