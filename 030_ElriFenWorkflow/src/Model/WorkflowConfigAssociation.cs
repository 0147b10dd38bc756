/*
 * XML-serializable record of how a workflow is attached to a list: the list, task list and history
 * list IDs and three start triggers, all written as attributes.
 */
using System;
using System.Xml.Serialization;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Model
{
    [Serializable()]
    public class WorkflowConfigAssociation
    {
        [XmlAttribute()]
        public string ListID
        {
            get;
            set;
        }

        [XmlAttribute()]
        public bool StartManually
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer writes StartManually only when this flag is true and sets it when the
        /// attribute is read; the other two Specified flags do the same for their triggers.
        /// </summary>
        [XmlIgnore()]
        public bool StartManuallySpecified
        {
            get;
            set;
        }

        [XmlAttribute()]
        public bool StartOnChange
        {
            get;
            set;
        }

        [XmlIgnore()]
        public bool StartOnChangeSpecified
        {
            get;
            set;
        }

        [XmlAttribute()]
        public bool StartOnCreate
        {
            get;
            set;
        }

        [XmlIgnore()]
        public bool StartOnCreateSpecified
        {
            get;
            set;
        }

        [XmlAttribute()]
        public string TaskListID
        {
            get;
            set;
        }

        [XmlAttribute()]
        public string HistoryListID
        {
            get;
            set;
        }
    }
}
