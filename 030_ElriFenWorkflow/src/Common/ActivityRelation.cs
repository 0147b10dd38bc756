/*
 * Two-value enumeration, Child and Atfer, naming an activity relation.
 */
namespace ElriFen.Workflow.Common
{
    public enum ActivityRelation
    {
        Child,
        Atfer
    }
}
