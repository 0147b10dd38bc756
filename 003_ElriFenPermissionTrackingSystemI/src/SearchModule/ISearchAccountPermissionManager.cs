using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
   public interface ISearchAccountPermissionManager
   {
       /// <summary>
       /// Paging and filtering are carried inside searchParameterInfo and its results.
       /// </summary>
       SearchPageInfo GetSearchAccountPermissionInfo(SearchParameterInfo searchParameterInfo);
   }

    public enum ResultType
    { 
      Successful ,
      Failed,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Succeed = Successful,
    }

    /// <summary>
    /// Depth at which a search stops; None means no limit is chosen.
    /// </summary>
    public enum SearchLevel
    {
        None,
        Web,
        List,
        Folder,
        ListItem,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Site = Web,
        Item = ListItem,
    }

    public enum PermissionType
    {
        All,
        Unique,
        Inheritance,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        AllPermission = All,
        OnlyUniquePermission = Unique,
        InheritedPermission = Inheritance,
    }

    public enum GrantPermissionType
    { 
        Directly,
        Group,
        User = Directly
    }
}
