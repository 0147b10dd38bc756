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
      Failed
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
        ListItem
    }

    public enum PermissionType
    {
        All,
        Unique,
        Inheritance
    }

    public enum GrantPermissionType
    { 
        Directly,
        Group,
        User = Directly
    }
}
