// Stand-in for Microsoft.SharePoint.SPPropertyBag, which no registry serves: a web's property bag over the farm file
// (keys are case-insensitive, as in SharePoint); Update() writes the changes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPPropertyBag : StringDictionary
    {
        private readonly XElement owner;
        private readonly List<string> removed = new List<string>();

        internal SPPropertyBag(XElement owner)
        {
            this.owner = owner;
            XElement bag = owner.Element("Properties");
            if (bag != null)
                foreach (XElement property in bag.Elements("Property"))
                    base[(string)property.Attribute("Key")] = (string)property.Attribute("Value");
        }

        public override void Remove(string key)
        {
            base.Remove(key);
            removed.Add(key);
        }

        /// <summary>Writes the bag's entries to the farm file and saves it.</summary>
        public void Update()
        {
            XElement bag = SPXml.Child(owner, "Properties");
            foreach (string key in removed)
                bag.Elements("Property").Where(p => string.Equals((string)p.Attribute("Key"), key, StringComparison.OrdinalIgnoreCase)).Remove();
            removed.Clear();
            foreach (string key in Keys)
            {
                XElement property = bag.Elements("Property").FirstOrDefault(p => string.Equals((string)p.Attribute("Key"), key, StringComparison.OrdinalIgnoreCase));
                if (base[key] == null)
                {
                    if (property != null)
                        property.Remove();
                }
                else if (property == null)
                    bag.Add(new XElement("Property", new XAttribute("Key", key), new XAttribute("Value", base[key])));
                else
                    property.SetAttributeValue("Value", base[key]);
            }
            Administration.SPFarm.Local.Save();
        }
    }
}
