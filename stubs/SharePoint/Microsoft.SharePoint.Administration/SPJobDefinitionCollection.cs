// Stand-in for Microsoft.SharePoint.Administration.SPJobDefinitionCollection, which no registry serves: the timer
// jobs recorded on a web application, service or the farm, each made as its recorded class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPJobDefinitionCollection : IEnumerable<SPJobDefinition>
    {
        readonly XElement owner;
        readonly SPWebApplication webApplication;
        readonly SPService service;

        internal SPJobDefinitionCollection(XElement owner, SPWebApplication webApplication, SPService service)
        {
            this.owner = owner;
            this.webApplication = webApplication;
            this.service = service;
        }

        SPJobDefinition Create(XElement xml)
        {
            Type type = null;
            string typeName = SecurityXml.Get(xml, "Type");
            if (!string.IsNullOrEmpty(typeName))
            {
                int comma = typeName.IndexOf(',');
                type = comma < 0 ? SPTypeLoader.Find(null, typeName) : SPTypeLoader.Find(typeName.Substring(comma + 1).Trim(), typeName.Substring(0, comma).Trim());
            }
            bool loaded = type != null && typeof(SPJobDefinition).IsAssignableFrom(type);
            var job = (SPJobDefinition)Activator.CreateInstance(loaded ? type : typeof(SPJobDefinition), true);
            job.Bind(xml, webApplication, service);
            if (!loaded) job.UnloadedType = typeName;
            return job;
        }

        List<SPJobDefinition> Items { get { return SecurityXml.Children(owner, "JobDefinitions", "JobDefinition").Select(Create).ToList(); } }

        /// <summary>Records the job here, replacing the record of a job of the same name.</summary>
        public void Ensure(SPJobDefinition job)
        {
            XElement xml = job.EnsureXml();
            XElement existing = SecurityXml.Children(owner, "JobDefinitions", "JobDefinition")
                .FirstOrDefault(e => e != xml && string.Equals(SecurityXml.Get(e, "Name"), job.Name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                xml.SetAttributeValue("Id", SecurityXml.Get(existing, "Id"));
                existing.Remove();
            }
            if (xml.Parent != null && xml.Parent.Parent != owner) xml.Remove();
            job.Bind(xml, webApplication, service);
            job.Update();
        }

        public IEnumerator<SPJobDefinition> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
