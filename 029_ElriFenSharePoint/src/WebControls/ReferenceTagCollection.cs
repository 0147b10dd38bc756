using System;
using System.Collections.Generic;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// The references (columns, special values, variables) that a condition or text uses.
    /// </summary>
    [Serializable()]
    public class ReferenceTagCollection : List<ReferenceTag>
    {
    }
}
