/*
 * Workflow configuration entry serialized by XmlSerializer, each property as an XML attribute:
 * ids, rule and XOML hrefs with their versions, a name and a description.
 */
using System;
using System.Xml.Serialization;

namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class WorkflowConfigTemplate
    {
        /// <summary>
        /// A null property is left out of the XML rather than written as an empty attribute.
        /// </summary>
        [XmlAttribute]
        public string BaseID { get; set; }

        [XmlAttribute]
        public string DocLibID { get; set; }

        [XmlAttribute]
        public string RulesHref { get; set; }
        [XmlAttribute]
        public string RulesVersion { get; set; }


        [XmlAttribute]
        public string XomlHref { get; set; }

        [XmlAttribute]
        public string XomlVersion { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

    }
}
