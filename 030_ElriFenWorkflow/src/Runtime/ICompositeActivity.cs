/*
 * Exposes a composite's child workflow activities as a modifiable generic list.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace ElriFen.Workflow.Runtime
{
    public interface ICompositeActivity
    {
        List<Activity> Activities
        {
            get;
        }
    }
}
