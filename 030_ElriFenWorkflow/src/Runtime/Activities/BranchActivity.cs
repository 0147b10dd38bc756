namespace ElriFen.Workflow.Runtime.Activities
{
    using System.Workflow.Activities;

    /// <summary>
    /// The Branch Activity.
    /// </summary>
    public sealed class BranchActivity : SequenceActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BranchActivity" /> class.
        /// </summary>
        public BranchActivity()
        {
        }
    }
}
