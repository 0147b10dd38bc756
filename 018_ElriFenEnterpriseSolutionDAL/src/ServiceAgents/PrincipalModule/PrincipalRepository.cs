/*
 * Wraps the forms claims service to resolve names across all principal types. It builds the same
 * https-or-NTLM binding as FBAPrincipalRepository, calls ResolveAllPrincipal without a principal
 * type, and closes the client in Dispose.
 */
using System;
using System.ServiceModel;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.PrincipalModule
{
    public class PrincipalRepository : IDisposable
    {
        private FormsClaimProviderClient FormsClaimProviderClient { get; set; }

        public PrincipalRepository(string endpointAddressUrl)
        {

            BasicHttpBinding binding = new BasicHttpBinding();

            // With https the channel uses transport security and no client credential. Otherwise
            // it sends Windows credentials by NTLM over unencrypted HTTP. A null URL throws
            // NullReferenceException here.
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

            // Each timeout is one hour.
            binding.CloseTimeout = new TimeSpan(1, 0, 0);
            binding.OpenTimeout = new TimeSpan(1, 0, 0);
            binding.ReceiveTimeout = new TimeSpan(1, 0, 0);
            binding.SendTimeout = new TimeSpan(1, 0, 0);

            EndpointAddress address = new System.ServiceModel.EndpointAddress(endpointAddressUrl);

            FormsClaimProviderClient = new FormsClaimProviderClient(binding, address);
        }

        public PrincipalInfo ResolvePrincipal(Guid siteId, string principalName)
        {
            // Any principal type may come back. A result with a null or empty LoginName is dropped
            // to null, so the caller cannot tell it from no match.
            var result = FormsClaimProviderClient.ResolveAllPrincipal(siteId, principalName);
            if (result != null)
            {
                //it must be an user ,if we can't find it's login name.
                if (string.IsNullOrEmpty(result.LoginName))
                {
                    result = null;
                }
            }
            return result;
        }

        public void Dispose()
        {
            // The client exists once construction has succeeded; Dispose closes it, so wrap the
            // repository in a using block.
            if (FormsClaimProviderClient != null)
            {
                FormsClaimProviderClient.Close();
            }
        }
    }
}
