// Stand-in for Microsoft.SharePoint.WebPartPages.SPLimitedWebPartManager, which no registry serves:
// the web parts stored on a page file, without rendering the page.
// Storage: the page's file element holds <WebPart ID="..." Type="assembly-qualified type">
// with <Property Name="...">value</Property> children for its personalizable (or web browsable)
// properties, Title and Description; values are written with the property type's invariant converter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class SPLimitedWebPartManager : IDisposable
    {
        private readonly SPFile file;
        private SPLimitedWebPartCollection webParts;

        /// <summary>
        /// The scope argument is ignored here, so every caller reads and saves the same web parts
        /// and property values stored with the page file; SharePoint's manager uses the scope to
        /// pick between the page's shared web parts and the current user's personalized view of
        /// them.
        /// </summary>
        internal SPLimitedWebPartManager(SPWeb web, string pageUrl, PersonalizationScope scope)
        {
            file = web.GetFile(pageUrl);
            if (file == null || !file.Exists)
                throw new SPException("The page " + pageUrl + " does not exist.");
        }

        public SPLimitedWebPartCollection WebParts
        {
            get
            {
                if (webParts == null)
                    webParts = new SPLimitedWebPartCollection(file.Xml.Elements("WebPart").Select(Load).Where(p => p != null));
                return webParts;
            }
        }

        public void SaveChanges(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            XElement element = file.Xml.Elements("WebPart").FirstOrDefault(e => (string)e.Attribute("ID") == webPart.ID);
            if (element == null)
                throw new SPException("The web part " + webPart.ID + " is not on the page " + file.Url + ".");
            Store(webPart, element);
            SPFarm.Local.Save();
        }

        private static IEnumerable<PropertyInfo> StoredProperties(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                if (property.Name == "Title" || property.Name == "Description"
                    || property.IsDefined(typeof(PersonalizableAttribute), true) || property.IsDefined(typeof(WebBrowsableAttribute), true))
                    yield return property;
            }
        }

        private static void Store(System.Web.UI.WebControls.WebParts.WebPart webPart, XElement element)
        {
            element.Elements("Property").Remove();
            foreach (PropertyInfo property in StoredProperties(webPart.GetType()))
            {
                object value = property.GetValue(webPart, null);
                if (value == null)
                    continue;
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                element.Add(new XElement("Property", new XAttribute("Name", property.Name), converter.ConvertToInvariantString(value)));
            }
        }

        private static System.Web.UI.WebControls.WebParts.WebPart Load(XElement element)
        {
            Type type = Type.GetType((string)element.Attribute("Type"), false);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(((string)element.Attribute("Type")).Split(',')[0].Trim(), false);
                    if (type != null)
                        break;
                }
            }
            if (type == null)
                return null;
            System.Web.UI.WebControls.WebParts.WebPart webPart = (System.Web.UI.WebControls.WebParts.WebPart)Activator.CreateInstance(type);
            webPart.ID = (string)element.Attribute("ID");
            foreach (PropertyInfo property in StoredProperties(type))
            {
                XElement stored = element.Elements("Property").FirstOrDefault(p => (string)p.Attribute("Name") == property.Name);
                if (stored == null)
                    continue;
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                property.SetValue(webPart, converter.ConvertFromInvariantString(stored.Value), null);
            }
            return webPart;
        }

        public void Dispose()
        {
            webParts = null;
        }
    }
}
