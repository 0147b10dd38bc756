// Namespaces that 027's files import and in which no type of the first commit lives (the files' types come from
// their other imports).
namespace ElriFen.PermissionTracking.BLL.CommonModule.SearchModule
{
}

namespace ElriFen.PermissionTracking.BLL.CommonModule.WebModule
{
}

namespace ElriFen.PermissionTracking.BLL.OperationLogBLL
{
}

namespace ElriFen.PermissionTracking.BLL.ScopeModule.Manager
{
}

namespace ElriFen.SharePoint.Utilities
{
}

namespace ElriFen.SharePoint.Utility
{
}
