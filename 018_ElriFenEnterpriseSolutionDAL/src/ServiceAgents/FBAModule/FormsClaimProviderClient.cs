using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    /// <summary>
    /// WCF client of the forms claims service (019's FormsClaimProviderServices), on the binding and address the
    /// repositories build.
    /// </summary>
    public class FormsClaimProviderClient : ClientBase<IFormsClaimProvider>
    {
        public FormsClaimProviderClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
            // NTLM as the process's own account, as the Windows client does unasked (Mono's client asks for a user name).
            ClientCredentials.UserName.UserName = Environment.UserName;
        }

        public PrincipalInfo ResolvePrincipal(Guid siteId, string principalName, FormPrincipalType formPrincipalType)
        {
            return Channel.ResolvePrincipal(siteId, principalName, formPrincipalType);
        }

        public PrincipalInfo ResolveAllPrincipal(Guid siteId, string principalName)
        {
            return Channel.ResolveAllPrincipal(siteId, principalName);
        }

        public PrincipalInfo EnsureUser(Guid siteId, Guid webId, string loginName)
        {
            return Channel.EnsureUser(siteId, webId, loginName);
        }

        public bool AddUser(Guid siteId, Guid webId, int groupId, string loginName)
        {
            return Channel.AddUser(siteId, webId, groupId, loginName);
        }

        public PrincipalInfo[] GetGroupsFromUser(Guid siteId, Guid webId, string name)
        {
            return Channel.GetGroupsFromUser(siteId, webId, name);
        }
    }
}
