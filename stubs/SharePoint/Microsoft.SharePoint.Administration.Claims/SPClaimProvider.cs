// Stand-in for Microsoft.SharePoint.Administration.Claims.SPClaimProvider, which no registry serves: the base of
// the claim providers that people look-ups ask.
using System;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.Administration.Claims
{
    public abstract partial class SPClaimProvider
    {
        public abstract string Name { get; }

        public virtual bool SupportsResolve { get { return true; } }

        /// <summary>The entities of the wanted types that match the input.</summary>
        public abstract PickerEntity[] Resolve(Uri context, string[] entityTypes, string resolveInput);
    }
}
