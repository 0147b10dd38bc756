/*
 * Represents a SharePoint list or document library as a scope. The constructor copies the kind,
 * title, security label and icon from the SPList. Role assignments are filtered by account
 * criteria through GetFilteredRoleAssignmentInfos. The class also builds the URL of the parent
 * web's permission page for the list. It builds a path of web titles as well, walking from the
 * list's web up to the root under system account privileges.
 */
namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    #region directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;

    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.BLL.ScopeModule.Manager;
    using ElriFen.PermissionTracking.BLL.Utility;    
    using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

    #endregion

    /// <summary>
    /// Define the List Scope
    /// </summary>
    internal class ListScope : ScopeBase
    {
        /// <summary>
        /// Gets or sets the List.
        /// </summary>
        /// <value>The List.</value>
        public SPList List { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ListScope class.
        /// </summary>
        /// <param name="web">The SPWeb.</param>
        /// <param name="list">The SPList.</param>
        public ListScope(SPWeb web, SPList list)
            : base(web)
        {
            List = list;
            // Only a DocumentLibrary base type maps to DocLib, and every other base type, such as
            // survey or issue lists, maps to List.
            ScopeType = List.BaseType == SPBaseType.DocumentLibrary ? ScopeType.DocLib : ScopeType.List;
            ScopeName = List.Title;
            // The security label is a RelationshipReport resource string chosen by whether the
            // list breaks permission inheritance.
            ScopeSecurity = List.HasUniqueRoleAssignments ? RelationshipReport.Security_Unique : RelationshipReport.Security_Inherited;
            ImageUrl = List.ImageUrl;
        }

        /// <summary>
        /// Initializes a new instance of the ListScope class.
        /// </summary>
        /// <param name="list">The SPList.</param>
        public ListScope(SPList list)
            : this(list.ParentWeb, list)
        {
        }

        /// <summary>
        /// Gets the role assignments info.
        /// </summary>
        /// <returns>The role assignments info.</returns>
        public override List<KeyValuePair<SPPrincipal, SPRoleAssignment>> GetRoleAssignments(List<AccountCriteria> accountCriterias)
        {
            // The criteria list is passed as an array, so an empty list passes an empty array to
            // the filter.
            return this.GetFilteredRoleAssignmentInfos(List, accountCriterias.ToArray());
        }

        /// <summary>
        /// Gets the parent Permission URL.
        /// </summary>
        /// <returns>The parent Permission URL.</returns>
        protected override string GetParentPermissionPage()
        {
            // The result stays an empty string when no list is set.
            string uri = string.Empty;

            if (List != null)
            {
                SPWeb parentWeb = null;
                string query = null;

                parentWeb = List.ParentWeb;
                // ToString("B") gives the GUID in braces, and uppercasing it with the invariant
                // culture gives a form such as {1A2B3C4D-...}.
                query = "?obj=" + List.ID.ToString("B").ToUpper(System.Globalization.CultureInfo.InvariantCulture);

                // This type check can differ from the BaseType test in the constructor, so the two
                // may classify a list differently.
                if (List is SPDocumentLibrary)
                {
                    query += ",doclib";
                }
                else
                {
                    query += ",list";
                }

                string parentWebUrl = parentWeb.ServerRelativeUrl;
                // A root web's server-relative URL is "/", so it is left as it is. A subweb such
                // as "/sites/a" becomes "/sites/a/", giving
                // "/sites/a/_layouts/user.aspx?obj={...},list".
                if (!parentWebUrl.EndsWith("/"))
                {
                    parentWebUrl += "/";
                }
                
                uri = parentWebUrl + "_layouts/user.aspx" + query;
            }
            
            return uri;           
        }

        /// <summary>
        /// Get the node of the path
        /// </summary>
        /// <returns>The node of the path.</returns>
        protected override string GetPath()
        {
            StringBuilder path = new StringBuilder();

            if (Web != null)
            {
                Guid siteID = Web.Site.ID;
                SPUrlZone urlZone = Web.Site.Zone;

                // The web is opened again inside the delegate from the site it receives. Each
                // title is inserted at the front while ParentWeb is followed until null, so the
                // root comes first. For example, root "Home" and subweb "Team" give "Home\Team\".
                SecurityUtility.CodeToRunElevatedWithSite codeToRun = delegateSite =>
                    {
                        using (SPWeb delegateWeb = delegateSite.OpenWeb(Web.ID))
                        {
                            SPWeb web = delegateWeb;
                            do
                            {
                                path.Insert(0, string.Format("{0}\\", web.Title));
                                web = web.ParentWeb;
                            }
                            while (web != null);
                        }
                    };

                // The delegate runs with the site id and zone taken from the current web's site
                // collection.
                SecurityUtility.RunWithSystemAccountPrivileges(siteID, urlZone, codeToRun);
            }

            // The trailing backslash is trimmed, so the example gives "Home\Team". A null Web
            // gives an empty string.
            return path.ToString().TrimEnd('\\');
        }
    }
}
