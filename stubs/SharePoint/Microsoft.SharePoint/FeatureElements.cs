// Stand-in for SharePoint's reading of feature element manifests: the Control and CustomAction elements of the features
// active on the farm, the web's web application, its site collection and the web, as delegate controls, menus, settings
// pages and the ribbon use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    internal static class FeatureElements
    {
        /// <summary>The elements of that name in the manifests of the active features, by their Sequence.</summary>
        public static List<XElement> Active(SPWeb web, string elementName)
        {
            SPFarm farm = SPFarm.Local;
            var owners = new List<SPFeatureCollection> { new SPFeatureCollection(farm.Xml, farm) };
            if (web != null)
            {
                owners.Add(web.Site.WebApplication.Features);
                owners.Add(web.Site.Features);
                owners.Add(web.Features);
            }
            var elements = new List<XElement>();
            foreach (SPFeatureCollection features in owners)
            {
                foreach (SPFeature feature in features)
                {
                    if (feature.Xml.Attribute("TimeActivated") == null) continue;
                    SPFeatureDefinition definition = farm.FeatureDefinitions[feature.DefinitionId];
                    if (definition == null) continue;
                    elements.AddRange(definition.ManifestElements().Where(e => e.Name.LocalName == elementName));
                }
            }
            return elements.OrderBy(Sequence).ToList();
        }

        public static int Sequence(XElement element)
        {
            int sequence;
            return int.TryParse((string)element.Attribute("Sequence"), out sequence) ? sequence : int.MaxValue;
        }

        /// <summary>The custom actions of a location (and group, when given) that apply to the list (RegistrationType
        /// List: its template number; ContentType: one of its content types); without a registration, everywhere.</summary>
        public static List<XElement> CustomActions(SPWeb web, SPList list, string location, string groupId)
        {
            return Active(web, "CustomAction").Where(e =>
                string.Equals((string)e.Attribute("Location"), location, StringComparison.OrdinalIgnoreCase)
                && (groupId == null || string.Equals((string)e.Attribute("GroupId"), groupId, StringComparison.OrdinalIgnoreCase))
                && Registered(e, list)).ToList();
        }

        public static bool Registered(XElement action, SPList list)
        {
            string type = (string)action.Attribute("RegistrationType");
            string id = (string)action.Attribute("RegistrationId");
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
                return true;
            if (list == null)
                return false;
            if (type.Equals("List", StringComparison.OrdinalIgnoreCase))
                return id == ((int)list.BaseTemplate).ToString(CultureInfo.InvariantCulture);
            if (type.Equals("ContentType", StringComparison.OrdinalIgnoreCase))
                return list.ContentTypes.Cast<SPContentType>().Any(c => c.Id.ToString().StartsWith(id, StringComparison.OrdinalIgnoreCase));
            return false;
        }

        /// <summary>A custom action's URL with SharePoint's tokens replaced; a relative URL is taken from the web.</summary>
        public static string ResolveUrl(string url, SPWeb web, SPList list, SPListItem item)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            string webUrl = web.ServerRelativeUrl.TrimEnd('/');
            url = url.Replace("~sitecollection", web.Site.ServerRelativeUrl.TrimEnd('/'))
                .Replace("~site", webUrl)
                .Replace("{SiteUrl}", web.Url.TrimEnd('/'))
                .Replace("{ListId}", list == null ? string.Empty : list.ID.ToString("B"))
                .Replace("{ItemId}", item == null ? string.Empty : item.ID.ToString(CultureInfo.InvariantCulture));
            if (!url.StartsWith("/") && !url.Contains(":"))
                url = webUrl + "/" + url;
            return url;
        }

        /// <summary>The control of a Control or CustomAction element: ControlSrc (a user control) or ControlClass from
        /// ControlAssembly, with its Property children set.</summary>
        public static Control CreateControl(XElement element, TemplateControl owner)
        {
            string source = (string)element.Attribute("ControlSrc");
            Control control = !string.IsNullOrEmpty(source)
                ? owner.LoadControl(source)
                : (Control)SPTypeLoader.Create((string)element.Attribute("ControlAssembly"), (string)element.Attribute("ControlClass"));
            foreach (XElement property in element.Elements().Where(p => p.Name.LocalName == "Property"))
            {
                PropertyInfo info = control.GetType().GetProperty((string)property.Attribute("Name"), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (info != null && info.CanWrite)
                    info.SetValue(control, info.PropertyType.IsEnum ? Enum.Parse(info.PropertyType, property.Value, true) : Convert.ChangeType(property.Value, info.PropertyType, CultureInfo.InvariantCulture), null);
            }
            return control;
        }
    }
}
