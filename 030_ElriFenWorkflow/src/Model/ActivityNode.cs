/*
 * Serializable tree node for one workflow activity. It holds identifiers, a title, three display
 * labels and an ActivityParameterEntity string, and Children holds the nodes nested beneath it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;


namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class ActivityNode
    {
        // Properties
        public string ActivityID { get; set; }
        public string ActivityParameterEntity { get; set; }
        public string ActivityTypeID { get; set; }
        public string Title { get; set; }
        public string LeftLabel { get; set; }
        public string Rightlabel { get; set; }
        public string BottomLabel { get; set; }
        public List<ActivityNode> Children { get; set; }

    }

}
