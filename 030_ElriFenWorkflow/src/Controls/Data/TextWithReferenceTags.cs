/*
 * Holds a text together with the reference tags it uses. CheckBadReference returns, in collection
 * order, every tag that fails its own IsValid test for the given context. It returns an empty list
 * when all tags pass.
 */
using System.Collections.Generic;
using ElriFen.SharePoint.WebControls;
using System.Xml.Serialization;

namespace ElriFen.Workflow.Controls.Data
{
    public class TextWithReferenceTags : IInterpretable
    {
        public TextWithReferenceTags()
        {
        }

        public TextWithReferenceTags(string text)
        {
            Text = text;
        }

        public string Text
        {
            get;
            set;
        }

        public ReferenceTagCollection ReferenceTags
        {
            get;
            set;
        }

        public List<ReferenceTag> CheckBadReference(ReferenceContext context)
        {
            var badTags = new List<ReferenceTag>();
            foreach (ReferenceTag tag in ReferenceTags)
            {
                if (!tag.IsValid(context))
                {
                    badTags.Add(tag);
                }
            }
            return badTags;
        }
    }
}
