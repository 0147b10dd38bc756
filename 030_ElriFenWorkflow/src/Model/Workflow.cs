using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Workflow.ComponentModel;

using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Model
{
    /// <summary>
    /// Serializable model of a workflow definition, including its tree of activity nodes.
    /// </summary>
    [Serializable]
    public class Workflow
    {
        public string WorkflowId { get; set; }

        public VersionType Version { get; set; }

        public string ListId { get; set; }

        public string TypeId { get; set; }

        public string WorkflowName { get; set; }

        public List<ActivityNode> Activities { get; set; }

        public string Description { get; set; }

        public string WebID { get; set; }

        public string TaskListID { get; set; }

        public bool StartManully { get; set; }

        public bool StartOnCreated { get; set; }

        public bool StartOnModified { get; set; }

        public List<Variable> Variables { get; set; }

        /// <summary>
        /// Returns every node in depth-first pre-order: each parent comes before its children, and
        /// siblings keep their list order. For A with children B (child C) and D, the result is A,
        /// B, C, D. Activities must be non-null; a Children list may be null.
        /// </summary>
        public List<ActivityNode> GetAllChildNodes()
        {
            List<ActivityNode> all_child_nodes = new List<ActivityNode>();
            foreach (ActivityNode node in this.Activities)
            {
                all_child_nodes.Add(node);
                if (node.Children != null && node.Children.Count > 0)
                    all_child_nodes.AddRange(GetAllChildNodes(node));
            }
            return all_child_nodes;
        }

        /// <summary>
        /// A node reachable through more than one parent is added once for each path.
        /// </summary>
        private List<ActivityNode> GetAllChildNodes(ActivityNode parent)
        {
            List<ActivityNode> all_child_nodes = new List<ActivityNode>();
            foreach (ActivityNode node in parent.Children)
            {
                all_child_nodes.Add(node);

                if (node.Children != null && node.Children.Count > 0)
                    all_child_nodes.AddRange(GetAllChildNodes(node));
            }
            return all_child_nodes;
        }
    }
}
