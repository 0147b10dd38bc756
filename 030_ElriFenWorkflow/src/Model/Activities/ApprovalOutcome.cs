/*
 * Two outcome values whose names, as ToString gives them, are lowercase.
 */
using ElriFen.SharePoint;

namespace ElriFen.Workflow.Model.Activities
{
    public enum ApprovalOutcome
    {
        approved,
        declined
    }
}
