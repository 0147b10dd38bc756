// Stand-in for Microsoft.SharePoint.Administration.Claims.SPTrustedClaimProvider, which no registry serves: the
// claim provider of a trusted identity provider (<TrustedClaimProvider Name DisplayName> under the farm's
// <TrustedClaimProviders>); like SharePoint's, it has no directory and resolves any input as given.
using System;
using System.Xml.Linq;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.Administration.Claims
{
    public partial class SPTrustedClaimProvider : SPClaimProvider
    {
        readonly XElement xml;

        internal SPTrustedClaimProvider(XElement xml) { this.xml = xml; }

        public override string Name { get { return SecurityXml.Get(xml, "Name", string.Empty); } }

        internal string DisplayName { get { return SecurityXml.Get(xml, "DisplayName", Name); } }

        public override PickerEntity[] Resolve(Uri context, string[] entityTypes, string resolveInput)
        {
            if (string.IsNullOrEmpty(resolveInput)) return new PickerEntity[0];
            var claim = new SPClaim(true, '5', 't', Name.ToLowerInvariant(), resolveInput);
            return new[]
            {
                new PickerEntity
                {
                    Key = claim.ToEncodedString(),
                    DisplayText = resolveInput,
                    EntityType = SPClaimEntityTypes.User,
                    ProviderName = Name,
                    ProviderDisplayName = DisplayName,
                    IsResolved = true,
                    Claim = claim,
                }
            };
        }
    }
}
