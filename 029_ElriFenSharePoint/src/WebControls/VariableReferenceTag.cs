using System;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// A reference to a workflow variable; it stays valid while the context still has that variable
    /// (same name and type).
    /// </summary>
    [Serializable()]
    public class VariableReferenceTag : ReferenceTag
    {
        public VariableReferenceTag()
        { }

        public VariableReferenceTag(string title, string tagName)
            : base(title, tagName)
        {
        }

        public Variable RelatedVariable { get; set; }

        public override bool IsValid(ReferenceContext context)
        {
            foreach (Variable variable in context.GetVariables())
            {
                if (RelatedVariable != null ? variable.EqualsWith(RelatedVariable) : variable.Name == TagName)
                {
                    return true;
                }
            }
            return false;
        }

        public override object Clone()
        {
            return new VariableReferenceTag(Title, TagName)
            {
                RelatedVariable = RelatedVariable == null ? null : (Variable)RelatedVariable.Clone()
            };
        }
    }
}
