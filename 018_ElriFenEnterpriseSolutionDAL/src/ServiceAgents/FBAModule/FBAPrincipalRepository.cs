/*
 * Wraps a WCF client for the forms claims service. The constructor picks a binding from the URL
 * scheme, and each subclass supplies the principal type that ResolvePrincipal sends. The remaining
 * calls pass their arguments straight to the client, which the instance owns and closes in
 * Dispose, so instances belong in a using block.
 */
using System;
using System.ServiceModel;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    public abstract class FBAPrincipalRepository : IDisposable
    {
        /// <summary>
        /// Only ResolvePrincipal uses this, so it decides whether a name is looked up as a member
        /// or as a role.
        /// </summary>
        protected abstract FormPrincipalType GetFormPrincipalType();
        protected FormsClaimProviderClient FormsClaimProviderClient { get; set; }

        protected FBAPrincipalRepository(string endpointAddressUrl)
        {
            BasicHttpBinding binding = new BasicHttpBinding();

            // An https URL gets transport security with no client credential. Any other scheme
            // sends the caller's Windows identity by NTLM over unencrypted HTTP. A null URL throws
            // here.
            if (endpointAddressUrl.StartsWith("https", StringComparison.InvariantCultureIgnoreCase))
            {
                //Secure mode
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
                binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Ntlm;
            }

            // TimeSpan(1, 0, 0) is one hour, applied to open, send, receive and close.
            binding.CloseTimeout = new TimeSpan(1, 0, 0);
            binding.OpenTimeout = new TimeSpan(1, 0, 0);
            binding.ReceiveTimeout = new TimeSpan(1, 0, 0);
            binding.SendTimeout = new TimeSpan(1, 0, 0);

            EndpointAddress address = new EndpointAddress(endpointAddressUrl);

            FormsClaimProviderClient = new FormsClaimProviderClient(binding, address);
        }

        public PrincipalInfo ResolvePrincipal(Guid siteId, string principalName)
        {
            var result = FormsClaimProviderClient.ResolvePrincipal(siteId, principalName, GetFormPrincipalType());
            if (result != null)
            {
                //it must be an user ,if we can't find it's login name.
                if (string.IsNullOrEmpty(result.LoginName))
                {
                    // An empty LoginName turns the result into null, so callers see a
                    // found-but-unnamed principal the same as no match.
                    result = null;
                }
            }
            return result;
        }

        public PrincipalInfo EnsureUser(Guid siteId, Guid webId, string principalName)
        {
            return FormsClaimProviderClient.EnsureUser(siteId, webId, principalName);
        }

        public PrincipalInfo[] GetGroupsFromUser(Guid siteId, Guid webId, string name)
        {
            return FormsClaimProviderClient.GetGroupsFromUser(siteId, webId, name);
        }

        public bool AddUser(Guid siteId, Guid webId, int groupId, string login)
        {
            return FormsClaimProviderClient.AddUser(siteId, webId, groupId, login);
        }

        public void Dispose()
        {
            if(FormsClaimProviderClient != null)
            {
                FormsClaimProviderClient.Close();
            }
        }
    }
}
