using System;
using System.Xml.Serialization;

namespace ElriFen.Workflow.Model
{
    /// <summary>
    /// The Initiation element of a .xoml.wfconfig.xml: the initiation form's URL, its fields and
    /// its parameters.
    /// </summary>
    [Serializable]
    public class WorkflowConfigInitiation
    {
        [XmlAttribute]
        public string URL { get; set; }

        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Field", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public WorkflowConfigInitiationField[] Fields { get; set; }

        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Parameter", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public WorkflowConfigInitiationParameter[] Parameters { get; set; }
    }

    /// <summary>One Parameter of the initiation form: its name and type.</summary>
    [Serializable]
    public class WorkflowConfigInitiationParameter
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }
    }

    /// <summary>One ContentType element: a content type the workflow uses, by id.</summary>
    [Serializable]
    public class WorkflowConfigContentType
    {
        [XmlAttribute]
        public string ContentTypeID { get; set; }
    }
}
