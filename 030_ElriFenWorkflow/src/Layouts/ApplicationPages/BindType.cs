/*
 * Internal three-value scope, All, Web or List, visible only inside this assembly.
 */
using System.Collections.Generic;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    enum BindType
    {
        All,
        Web,
        List
    }
}
