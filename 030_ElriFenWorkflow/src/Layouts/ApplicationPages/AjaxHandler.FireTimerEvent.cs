using ElriFen.Workflow.Ajax;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class AjaxHandler
    {
        /// <summary>
        /// Called by the timer job for each web: deletes the time-event subscriptions that are due,
        /// which wakes the workflows waiting on their deletion.
        /// </summary>
        [ReturnType(ReturnType.Json)]
        public ReturnValue FireTimerEvent()
        {
            new TimerCenter().DeleteOverTimeSubscription(Web);
            return new ReturnValue { result = true };
        }
    }
}
