using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;

namespace ElriFen.PermissionTracking.SystemInterface.ScopeModule
{
   /// <summary>
   /// A securable object that can be listed in reports with its own role assignments.
   /// </summary>
   public interface IScope
   {
       ScopeType ScopeType { get; }
       string ScopeName { get; }
       string ScopeSecurity { get; }
       string ImageUrl { get; }
       string ParentPermissionPage { get; }
       string Path { get; }
       /// <summary>
       /// Only assignments whose principal matches accountCriterias are returned.
       /// </summary>
       List<KeyValuePair<SPPrincipal, SPRoleAssignment>> GetRoleAssignments(List<AccountCriteria> accountCriterias);
   }

    public enum ScopeType
    {
        List,
        Library,
        Site,
        Folder,
        Documentset,
        Item,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        Web = Site,
        DocumentSet = Documentset,
        DocLib = Library,
    }

    /// <summary>
    /// Marked Flags, so values can be combined; with 1, 2 and 4, Unique | Inherited equals 3, which
    /// is not the same as UniqueAndInherited.
    /// </summary>
    [Flags]
    public enum PermissionInheritance
    {
        Unique =1,
        Inherited=2,
        UniqueAndInherited=4,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        All = UniqueAndInherited,
        UniqueOnly = Unique,
        OnlyUnique = Unique,
        InheritedOnly = Inherited,
        OnlyInherited = Inherited,
    }

    /// <summary>
    /// Sets whether scope tree nodes stop at sites or go down to lists.
    /// </summary>
    public enum ScopeTreeNodeInfoZone
    { 
        Site,
        SiteAndList,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        AllIncludingLists = SiteAndList,
    }
}
