// Stand-in for Microsoft.SharePoint.SPDuplicateValuesFoundException, which no registry serves: an update that would
// give a column with EnforceUniqueValues a value another item has.
using System;
using System.Runtime.Serialization;

namespace Microsoft.SharePoint
{
    [Serializable]
    public partial class SPDuplicateValuesFoundException : SPException
    {
        public SPDuplicateValuesFoundException(string message) : base(message)
        {
        }

        protected SPDuplicateValuesFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
