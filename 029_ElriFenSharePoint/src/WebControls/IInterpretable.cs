using System.Collections.Generic;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// Saved content (a condition, a recipient, a text) that refers to columns or variables.
    /// </summary>
    public interface IInterpretable
    {
        ReferenceTagCollection ReferenceTags { get; set; }

        /// <summary>
        /// The references that are no longer valid in the context.
        /// </summary>
        List<ReferenceTag> CheckBadReference(ReferenceContext context);
    }
}
