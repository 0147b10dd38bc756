/*
 * Flat record describing a stored workflow configuration: identifiers for the workflow, web and
 * associated list are kept as strings, alongside name, description, version, configuration text
 * and modification details. Modified is held as a string rather than a date.
 */
using System;
namespace ElriFen.Workflow.Model
{
    public class WorkflowConfigItem
    {
        public string WorkflowName
        {
            get;
            set;
        }

        public string AssociatedListID
        {
            get;
            set;
        }

        public string WebID
        {
            get;
            set;
        }

        public string WorkflowID
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public string Configuration
        {
            get;
            set;
        }

        public string ModifiedBy
        {
            get;
            set;
        }

        public string Modified
        {
            get;
            set;
        }

    }
}
