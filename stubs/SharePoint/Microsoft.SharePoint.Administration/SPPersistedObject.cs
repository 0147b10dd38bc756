// Stand-in for Microsoft.SharePoint.Administration.SPPersistedObject, which no registry serves: the base of the
// farm's configuration objects of this area (servers, services, solutions, timer jobs), each wrapping its element
// of the farm file. Properties are read when the object is made and written back by Update.
using System;
using System.Collections;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public abstract partial class SPPersistedObject
    {
        Hashtable properties;

        protected SPPersistedObject() { }

        protected SPPersistedObject(string name, XElement xml)
        {
            Xml = xml;
            if (name != null) Name = name;
        }

        internal XElement Xml { get; set; }

        /// <summary>The element to add this object to when it is updated for the first time.</summary>
        internal virtual XElement Container { get { return null; } }

        internal virtual string ElementName { get { return GetType().Name; } }

        internal XElement EnsureXml()
        {
            if (Xml == null) Xml = new XElement(ElementName, new XAttribute("Id", Guid.NewGuid()));
            if (SecurityXml.Get(Xml, "Id") == null) Xml.SetAttributeValue("Id", Guid.NewGuid());
            return Xml;
        }

        public Guid Id { get { return SecurityXml.GetGuid(EnsureXml(), "Id"); } }

        public string Name
        {
            get { return SecurityXml.Get(EnsureXml(), "Name", string.Empty); }
            set { SecurityXml.Set(EnsureXml(), "Name", value); }
        }

        public virtual string DisplayName { get { return Name; } }

        public Hashtable Properties
        {
            get
            {
                if (properties == null) properties = SecurityXml.ReadProperties(EnsureXml());
                return properties;
            }
        }

        /// <summary>Writes the object (and its properties) to the farm file, adding its element when it is new.</summary>
        public virtual void Update()
        {
            XElement xml = EnsureXml();
            if (properties != null) SecurityXml.WriteProperties(xml, properties);
            if (xml.Parent == null)
            {
                XElement container = Container;
                if (container == null) throw new InvalidOperationException("The object has no parent to be added to.");
                container.Add(xml);
            }
            SecurityXml.Save();
        }

        public virtual void Delete()
        {
            if (Xml != null && Xml.Parent != null) Xml.Remove();
            SecurityXml.Save();
        }

        public override string ToString() { return DisplayName; }
    }
}
