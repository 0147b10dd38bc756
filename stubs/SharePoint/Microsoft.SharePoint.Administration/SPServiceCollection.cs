// Stand-in for Microsoft.SharePoint.Administration.SPServiceCollection, which no registry serves: the farm's
// services, each made as the class its TypeName names (SPService when it has none). The content and
// administration web services are added on first use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPServiceCollection : IEnumerable<SPService>
    {
        readonly SPFarm farm;

        internal SPServiceCollection(SPFarm farm) { this.farm = farm; }

        internal static SPService Create(XElement xml)
        {
            Type type = null;
            string typeName = SecurityXml.Get(xml, "TypeName");
            if (!string.IsNullOrEmpty(typeName))
            {
                int comma = typeName.IndexOf(',');
                type = comma < 0 ? SPTypeLoader.Find(null, typeName) : SPTypeLoader.Find(typeName.Substring(comma + 1).Trim(), typeName.Substring(0, comma).Trim());
            }
            if (type == null || !typeof(SPService).IsAssignableFrom(type)) type = typeof(SPService);
            var service = (SPService)Activator.CreateInstance(type, true);
            service.Xml = xml;
            return service;
        }

        internal void EnsureWebServices()
        {
            XElement services = SecurityXml.Child(farm.Xml, "Services");
            foreach (string name in new[] { SPWebService.ContentServiceName, SPWebService.AdministrationServiceName })
            {
                if (!services.Elements("Service").Any(s => SecurityXml.Get(s, "Name") == name && (SecurityXml.Get(s, "TypeName") ?? string.Empty).StartsWith(typeof(SPWebService).FullName, StringComparison.Ordinal)))
                    services.Add(new XElement("Service", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", name),
                        new XAttribute("TypeName", typeof(SPWebService).FullName + ", " + typeof(SPWebService).Assembly.GetName().Name)));
            }
        }

        List<SPService> Items
        {
            get
            {
                EnsureWebServices();
                return SecurityXml.Children(farm.Xml, "Services", "Service").Select(Create).ToList();
            }
        }

        /// <summary>The first service of that type, or null.</summary>
        public T GetValue<T>() where T : class
        {
            return Items.OfType<T>().FirstOrDefault();
        }

        /// <summary>The service of that type and name, or null.</summary>
        public T GetValue<T>(string name) where T : class
        {
            return Items.Where(s => string.Equals(s.Name, name ?? string.Empty, StringComparison.OrdinalIgnoreCase)).OfType<T>().FirstOrDefault();
        }

        /// <summary>The service, or the web application, of that id; null when there is none.</summary>
        public T GetValue<T>(Guid id) where T : class
        {
            T service = Items.Where(s => s.Id == id).OfType<T>().FirstOrDefault();
            if (service != null) return service;
            return farm.WebApplications[id] as T;
        }

        public IEnumerator<SPService> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
