/*
 * Root object of a workflow's XML configuration, holding association settings, content types,
 * initiation fields and parameters, a template, and a Version attribute. The constructor fills
 * every section so none starts out null, and XmlString serializes the current state again on each
 * read through Serialize, with elements and attributes written without a namespace prefix.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Model.Activities;
using System.Xml.XPath;


namespace ElriFen.Workflow.Runtime
{
    [Serializable]
    public class WorkflowConfig
    {

        private ElriFen.Workflow.Model.WorkflowConfigAssociation associationField;

        private ElriFen.Workflow.Model.WorkflowConfigContentType[] contentTypesField;

        private ElriFen.Workflow.Model.WorkflowConfigInitiation initiationField;

        private ElriFen.Workflow.Model.WorkflowConfigTemplate templateField;


        /// <summary>
        /// Empty arrays rather than null let callers loop over these sections without null checks;
        /// for ContentTypes, XmlSerializer writes an empty array as an empty element, where null
        /// would be left out. Setting the three Specified flags follows the XmlSerializer
        /// convention so the start-manually, start-on-change and start-on-create values are always
        /// written, even when false.
        /// </summary>
        public WorkflowConfig()
        {
            initiationField = new ElriFen.Workflow.Model.WorkflowConfigInitiation();
            initiationField.Fields = new ElriFen.Workflow.Model.WorkflowConfigInitiationField[0];
            initiationField.Parameters = new ElriFen.Workflow.Model.WorkflowConfigInitiationParameter[0];

            templateField = new ElriFen.Workflow.Model.WorkflowConfigTemplate();

            contentTypesField = new ElriFen.Workflow.Model.WorkflowConfigContentType[0];

            associationField = new ElriFen.Workflow.Model.WorkflowConfigAssociation();
            associationField.StartManuallySpecified = true;
            associationField.StartOnChangeSpecified = true;
            associationField.StartOnCreateSpecified = true;
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ElriFen.Workflow.Model.WorkflowConfigAssociation Association
        {
            get
            {
                return this.associationField;
            }
            set
            {
                this.associationField = value;
            }
        }

        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("ContentType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public ElriFen.Workflow.Model.WorkflowConfigContentType[] ContentTypes
        {
            get
            {
                return this.contentTypesField;
            }
            set
            {
                this.contentTypesField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ElriFen.Workflow.Model.WorkflowConfigInitiation Initiation
        {
            get
            {
                return this.initiationField;
            }
            set
            {
                this.initiationField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ElriFen.Workflow.Model.WorkflowConfigTemplate Template
        {
            get
            {
                return this.templateField;
            }
            set
            {
                this.templateField = value;
            }
        }
        
        /// <summary>
        /// Written as an attribute on the root element; a null value is left out of the XML.
        /// </summary>
        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version { get; set; }


        public string XmlString
        {
            get 
            {
                return Serialize(this);
            }
        }

        /// <summary>
        /// A new serializer per call writes the object into a StringBuilder without an XML
        /// declaration, and newline characters inside content are written as character entities so
        /// they survive reading back.
        /// </summary>
        public static string Serialize(WorkflowConfig target)
        {
            System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(WorkflowConfig));
            StringBuilder xml = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UnicodeEncoding();
            settings.NewLineHandling = System.Xml.NewLineHandling.Entitize;
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes = true;
            XmlWriter xw = XmlWriter.Create(xml, settings);
            xs.Serialize(xw, target);
            // Closing flushes the writer; reading the builder before this could return incomplete
            // XML.
            xw.Close();

            return xml.ToString();
        }
    }
}
