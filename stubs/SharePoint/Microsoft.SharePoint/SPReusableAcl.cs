// Stand-in for Microsoft.SharePoint.SPReusableAcl, which no registry serves: the permission scope (first unique
// ancestor) of a securable object, which a site can evaluate for its own user (SPSite.GetEffectiveRightsForAcl).

namespace Microsoft.SharePoint
{
    public partial class SPReusableAcl
    {
        internal SPReusableAcl(SPSecurableObject scope) { Scope = scope; }

        internal SPSecurableObject Scope { get; }
    }
}
