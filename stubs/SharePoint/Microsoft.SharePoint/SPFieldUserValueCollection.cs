// Stand-in for Microsoft.SharePoint.SPFieldUserValueCollection, which no registry serves: several user values.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldUserValueCollection : List<SPFieldUserValue>
    {
        public SPFieldUserValueCollection()
        {
        }

        public SPFieldUserValueCollection(SPWeb web, string fieldValue)
        {
            foreach (string[] pair in SPFieldLookupValueCollection.Pairs(fieldValue))
                Add(new SPFieldUserValue(web, pair[0] + ";#" + pair[1]));
        }

        public override string ToString()
        {
            return string.Join(";#", this.Select(v => v.ToString()));
        }
    }
}
