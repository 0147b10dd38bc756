/*
 * Two approval modes: all must approve, or first response applies.
 */
namespace ElriFen.Workflow.Model.Activities
{
    public enum ApprovalOptions
    {
        AllMustApprove,
        FirstResponseApplies
    }
}
