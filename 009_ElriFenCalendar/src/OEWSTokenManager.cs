/*
 * Keeps one process-wide cache of access tokens, one per tenant, application and user. When a
 * cached token is missing or about to expire, it gets a new one through the MSAL username and
 * password flow for the EWS delegated scope. Every read and write of the dictionary happens under
 * a lock on it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Exchange.WebServices.Data;

using Microsoft.Identity.Client;

namespace ElriFen.Calendar
{
    public class OEWSTokenManager
    {
        private Dictionary<string, OauthToken> tokens = new Dictionary<string, OauthToken>();
        /// <summary>
        /// Lazy with a factory creates the single shared instance on first access to Default, with
        /// thread-safe initialization.
        /// </summary>
        private static Lazy<OEWSTokenManager> lazyManager = new Lazy<OEWSTokenManager>(() => { return new OEWSTokenManager(); });

        public void AddTokenToCache(string tenantId, string appId, string userName, OauthToken token)
        {
            string strKey = MakeCacheKey(tenantId, appId, userName);
            lock (tokens)
            {
                tokens[strKey] = token;
            }
        }
        
        /// <summary>
        /// Returns the cached token even if it has expired, or null when no token is stored for the
        /// key.
        /// </summary>
        public OauthToken GetTokenFromCache(string tenantId, string appId, string username)
        {
            string strKey = MakeCacheKey(tenantId, appId, username);
            lock (tokens)
            {
                if (tokens.ContainsKey(strKey))
                {
                    return tokens[strKey];
                }
                return null;
            }
        }

        public OauthToken GetValidToken(string tenantId, string appId, string userName, string password)
        {
            string strKey = MakeCacheKey(tenantId, appId, userName);
            lock (tokens)
            {
                // A token that expires within the next minute counts as expired and is replaced.
                // Acquisition runs while the lock is held, so other callers wait instead of
                // requesting duplicate tokens. If acquisition throws, the cache stays unchanged.
                if (!tokens.ContainsKey(strKey) || tokens[strKey].ExpiredDate < DateTime.UtcNow.AddMinutes(1))
                {
                    OauthToken token = AcquireByUserNameAndPwd(tenantId, appId, userName, password);
                    tokens[strKey] = token;
                }
                return tokens[strKey];
            }
        }

        private OauthToken AcquireByUserNameAndPwd(string tenantId, string appId, string userName, string password)
        {
            IPublicClientApplication pca = PublicClientApplicationBuilder.CreateWithApplicationOptions(new PublicClientApplicationOptions
            {
                ClientId = appId,
                TenantId = tenantId
            }).Build();

            string[] ewsScopes = new string[] { "https://outlook.office.com/EWS.AccessAsUser.All" };

            // Runs the async call on the thread pool and blocks until it completes, so its
            // continuation does not depend on the caller's synchronization context.
            AuthenticationResult authResult = System.Threading.Tasks.Task.Run(() => pca.AcquireTokenByUsernamePassword(ewsScopes, userName, password).ExecuteAsync()).GetAwaiter().GetResult();
            

            OauthToken tokenInfomartion = new OauthToken();
            tokenInfomartion.ExpiredDate = authResult.ExpiresOn.UtcDateTime;
            tokenInfomartion.Raw = authResult.AccessToken;

            return tokenInfomartion;
        }

        public static OEWSTokenManager Default {
            get
            {
                return lazyManager.Value;
            }
        }

        private string MakeCacheKey(string tenantId, string appId, string userName)
        {
            return string.Format("{0}#{1}#{2}", tenantId, appId, userName);
        }
    }
}
