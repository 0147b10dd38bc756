// Stand-in for Microsoft.SharePoint.SPEventReceiverDefinitionCollection, which no registry serves: the receivers
// registered on a list, web or site (its <EventReceivers> element).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPEventReceiverDefinitionCollection : SPBaseCollection, IEnumerable<SPEventReceiverDefinition>
    {
        readonly XElement owner;

        internal SPEventReceiverDefinitionCollection(XElement owner) { this.owner = owner; }

        XElement Container { get { return SecurityXml.Child(owner, "EventReceivers"); } }

        List<SPEventReceiverDefinition> Items
        {
            get
            {
                XElement container = owner.Element("EventReceivers");
                if (container == null) return new List<SPEventReceiverDefinition>();
                return container.Elements("EventReceiver").Select(e => new SPEventReceiverDefinition(e, container)).ToList();
            }
        }

        public override int Count { get { return Items.Count; } }

        public SPEventReceiverDefinition this[int index] { get { return Items[index]; } }

        /// <summary>A new definition, registered when its Update is called.</summary>
        public SPEventReceiverDefinition Add()
        {
            return new SPEventReceiverDefinition(new XElement("EventReceiver", new XAttribute("Id", Guid.NewGuid())), Container);
        }

        public void Add(SPEventReceiverType receiverType, string assembly, string className)
        {
            SPEventReceiverDefinition definition = Add();
            definition.Type = receiverType;
            definition.Assembly = assembly;
            definition.Class = className;
            definition.Name = className;
            definition.SequenceNumber = 10000;
            definition.Update();
        }

        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator<SPEventReceiverDefinition> IEnumerable<SPEventReceiverDefinition>.GetEnumerator() { return Items.GetEnumerator(); }
    }
}
