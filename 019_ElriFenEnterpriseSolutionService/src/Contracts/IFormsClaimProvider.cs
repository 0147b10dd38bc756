/*
 * Declares the WCF service contract for looking up SharePoint principals by site and web GUIDs. It
 * covers resolving names, ensuring users, adding a user to a site group and listing a user's
 * groups, and every result comes back as PrincipalInfo.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.ServiceModel;

namespace ElriFen.EnterpriseSolution.Services.Contracts
{
    [ServiceContract]
    public interface IFormsClaimProvider
    {
        [OperationContract]
        PrincipalInfo ResolvePrincipal(Guid siteId, string principalName, FormPrincipalType formPrincipalType);

        [OperationContract]
        PrincipalInfo ResolveAllPrincipal(Guid siteId,string principalName);

        [OperationContract]
        IList<PrincipalInfo> SearchPrincipal(Guid siteId,string principalName, FormPrincipalType formPrincipalType, int maxCount, out bool reachMaxCount);

        [OperationContract]
        PrincipalInfo EnsureUser(Guid siteId, Guid webId, string loginName);

        [OperationContract]
        bool AddUser(Guid siteId, Guid webId, int groupId, string loginName);

        [OperationContract]
        IList<PrincipalInfo> GetGroupsFromUser(Guid siteId, Guid webId, string name);
    }

    /// <summary>
    /// Chooses which kind of forms principal a lookup covers; All asks for both members and roles
    /// at once.
    /// </summary>
    public enum FormPrincipalType
    {
        All,

        Member,
        Role
    }
}
