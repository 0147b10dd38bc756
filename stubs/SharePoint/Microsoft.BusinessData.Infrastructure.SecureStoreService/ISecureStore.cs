// Stand-in for Microsoft.BusinessData.Infrastructure.SecureStoreService, which no registry serves. The product imports this namespace but calls nothing in it;
// this type is here so that the namespace exists. (The Secure Store of credentials for external systems.)
namespace Microsoft.BusinessData.Infrastructure.SecureStoreService
{
    public interface ISecureStore
    {
    }
}
