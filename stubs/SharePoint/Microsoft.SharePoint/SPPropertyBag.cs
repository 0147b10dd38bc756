// Stand-in for Microsoft.SharePoint.SPPropertyBag, which no registry serves: a web's property bag over the farm file.
using System.Collections.Specialized;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPPropertyBag : StringDictionary
    {
        private readonly XElement owner;

        internal SPPropertyBag(XElement owner)
        {
            this.owner = owner;
            XElement bag = owner.Element("Properties");
            if (bag != null)
                foreach (XElement property in bag.Elements("Property"))
                    base[(string)property.Attribute("Key")] = (string)property.Attribute("Value");
        }

        public override string this[string key]
        {
            get { return base[key]; }
            set { base[key] = value; }
        }

        /// <summary>Writes the bag's entries to the farm file and saves it.</summary>
        public void Update()
        {
            XElement bag = SPXml.Child(owner, "Properties");
            foreach (XElement property in new System.Collections.Generic.List<XElement>(bag.Elements("Property")))
                if (!ContainsKey((string)property.Attribute("Key")))
                    property.Remove();
            foreach (string key in Keys)
                SPXml.SetProperty(owner, key, base[key]);
            Administration.SPFarm.Local.Save();
        }
    }
}
