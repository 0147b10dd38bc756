// Stand-in for Microsoft.BusinessData.Runtime.Identity, which no registry serves: the identifier value(s) of a row.
using System;

namespace Microsoft.BusinessData.Runtime
{
    public partial class Identity
    {
        private readonly object[] values;

        public Identity(object identifierValue)
        {
            if (identifierValue == null)
            {
                throw new ArgumentNullException("identifierValue");
            }
            this.values = new[] { identifierValue };
        }

        public object[] GetIdentifierValues()
        {
            return (object[])this.values.Clone();
        }

        public override string ToString()
        {
            return string.Join(",", this.values);
        }
    }
}
