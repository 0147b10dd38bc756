// Stand-in for Microsoft.SharePoint.SPFeature, which no registry serves (the host's part): a feature that the farm
// file lists without a TimeActivated is activated when the host opens the farm.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPFeature
    {
        /// <summary>The features listed without a TimeActivated on the farm, then on each web application, site
        /// collection and web.</summary>
        public static List<SPFeature> ListedNotActivated(SPFarm farm)
        {
            var features = new List<SPFeature>();
            AddListed(features, farm.Xml, farm);
            foreach (SPWebApplication application in farm.WebApplications)
            {
                AddListed(features, application.Xml, application);
                foreach (SPSite site in application.Sites)
                {
                    AddListed(features, site.Xml, site);
                    foreach (SPWeb web in site.AllWebs)
                        AddListed(features, web.Xml, web);
                }
            }
            return features;
        }

        static void AddListed(List<SPFeature> features, XElement owner, object parent)
        {
            features.AddRange(SecurityXml.Children(owner, "Features", "Feature")
                .Where(e => e.Attribute("TimeActivated") == null)
                .Select(e => new SPFeature(e, parent)));
        }

        /// <summary>Runs the receiver's FeatureActivated and records the activation time.</summary>
        public void ActivateListed()
        {
            new SPFeatureCollection(Xml.Parent.Parent, Parent).Add(DefinitionId, true);
            SecurityXml.Set(Xml, "TimeActivated", DateTime.UtcNow);
            SecurityXml.Save();
        }
    }
}
