// Stand-in for Microsoft.SharePoint.SPFieldUserSelectionMode, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPFieldUserSelectionMode { PeopleOnly = 0, PeopleAndGroups = 1 }
}
