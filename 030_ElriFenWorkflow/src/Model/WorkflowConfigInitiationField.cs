namespace ElriFen.Workflow.Model
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// The WorkflowConfigField
    /// </summary>
    [Serializable()]
    public class WorkflowConfigInitiationField
    {
        /// <summary>
        /// Gets or sets the base type.
        /// </summary>
        /// <value>The base type.</value>
        [XmlAttribute]
        public string BaseType { get; set; }

        /// <summary>
        /// Gets or sets the CHOICES.
        /// </summary>
        /// <value>The CHOICES.</value>
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("CHOICE", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public string[] CHOICES { get; set; }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>The default.</value>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Default { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [XmlAttribute]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>The direction.</value>
        [XmlAttribute]
        public string Direction { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>The format.</value>
        [XmlAttribute]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the length of the max.
        /// </summary>
        /// <value>The length of the max.</value>
        [XmlAttribute]
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [max length specified].
        /// </summary>
        /// <value><c>true</c> if [max length specified]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool MaxLengthSpecified { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the num lines.
        /// </summary>
        /// <value>The num lines.</value>
        [XmlAttribute]
        public int NumLines { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [num lines specified].
        /// </summary>
        /// <value><c>true</c> if [num lines specified]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool NumLinesSpecified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether required.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool Required { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [rich text].
        /// </summary>
        /// <value><c>true</c> if [rich text]; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool RichText { get; set; }

        /// <summary>
        /// Gets or sets the rich text mode.
        /// </summary>
        /// <value>The rich text mode.</value>
        [XmlAttribute]
        public string RichTextMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [rich text specified].
        /// </summary>
        /// <value><c>true</c> if [rich text specified]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool RichTextSpecified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether sortable.
        /// </summary>
        /// <value><c>true</c> if sortable; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool Sortable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [sortable specified].
        /// </summary>
        /// <value><c>true</c> if [sortable specified]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool SortableSpecified { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        [XmlAttribute]
        public string Type { get; set; }
    }
}
