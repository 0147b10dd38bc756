// Stand-in for Microsoft.SharePoint.Administration.Claims.SPClaim, which no registry serves: a claim and its
// SharePoint encoding ("i:0#.w|domain\user", "c:0+.w|S-1-5-...", "i:0#.f|provider|name", "i:05.t|issuer|value").
namespace Microsoft.SharePoint.Administration.Claims
{
    public partial class SPClaim
    {
        internal SPClaim(bool identity, char claimTypeCode, char issuerCode, string issuerName, string value)
        {
            IsIdentity = identity;
            TypeCode = claimTypeCode;
            IssuerCode = issuerCode;
            IssuerName = issuerName;
            Value = value;
        }

        internal bool IsIdentity { get; }
        internal char TypeCode { get; }
        internal char IssuerCode { get; }
        internal string IssuerName { get; }

        internal string Value { get; }

        public string ToEncodedString()
        {
            string issuer = string.IsNullOrEmpty(IssuerName) ? string.Empty : IssuerName + "|";
            // The value-type character is always '.', which means a string; SharePoint writes the
            // claim's own value type there.
            return (IsIdentity ? "i:0" : "c:0") + TypeCode + "." + IssuerCode + "|" + issuer + Value;
        }
    }
}
