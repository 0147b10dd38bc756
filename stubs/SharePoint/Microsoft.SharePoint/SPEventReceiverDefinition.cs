// Stand-in for Microsoft.SharePoint.SPEventReceiverDefinition, which no registry serves: a receiver registered
// on a list, web or site by assembly and class name (<EventReceiver> element).
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPEventReceiverDefinition
    {
        readonly XElement container;

        internal SPEventReceiverDefinition(XElement xml, XElement container)
        {
            Xml = xml;
            this.container = container;
        }

        internal XElement Xml { get; }

        public string Name
        {
            get { return SecurityXml.Get(Xml, "Name", string.Empty); }
            set { SecurityXml.Set(Xml, "Name", value); }
        }

        public SPEventReceiverType Type
        {
            get { return SecurityXml.GetEnum(Xml, "Type", SPEventReceiverType.InvalidReceiver); }
            set { SecurityXml.Set(Xml, "Type", value.ToString()); }
        }

        public string Assembly
        {
            get { return SecurityXml.Get(Xml, "Assembly", string.Empty); }
            set { SecurityXml.Set(Xml, "Assembly", value); }
        }

        public string Class
        {
            get { return SecurityXml.Get(Xml, "Class", string.Empty); }
            set { SecurityXml.Set(Xml, "Class", value); }
        }

        public int SequenceNumber
        {
            get { return SecurityXml.GetInt(Xml, "SequenceNumber", 10000); }
            set { SecurityXml.Set(Xml, "SequenceNumber", value); }
        }

        /// <summary>Registers the definition (when it is new) and saves the farm.</summary>
        public void Update()
        {
            if (Xml.Parent == null) container.Add(Xml);
            SecurityXml.Save();
        }

        public void Delete()
        {
            if (Xml.Parent != null) Xml.Remove();
            SecurityXml.Save();
        }

        internal object CreateReceiver() { return SPTypeLoader.Create(Assembly, Class); }
    }
}
