// The host's work on the farm: activating the features that the farm file lists, finding a timer job by name.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Host
{
    public static class FarmTasks
    {
        /// <summary>Opens the farm file and activates the features it lists that were never activated (no
        /// TimeActivated): the farm's, then each web application's, site collection's and web's.</summary>
        public static SPFarm Open(string path)
        {
            SPFarm farm = SPFarm.Open(path);
            foreach (SPFeature feature in SPFeature.ListedNotActivated(farm))
            {
                string name = feature.DefinitionId + " on " + Describe(feature.Parent);
                try
                {
                    feature.ActivateListed();
                    Console.WriteLine("Activated feature " + name);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Feature " + name + " not activated: " + ex.Message);
                }
            }
            return farm;
        }

        private static string Describe(object parent)
        {
            if (parent is SPWeb)
                return "web " + ((SPWeb)parent).Url;
            if (parent is SPSite)
                return "site collection " + ((SPSite)parent).Url;
            if (parent is SPWebApplication)
                return "web application " + ((SPWebApplication)parent).Name;
            return "the farm";
        }

        /// <summary>The timer job of that name or title among the farm services' and the web applications' jobs.</summary>
        public static SPJobDefinition FindJob(SPFarm farm, string name)
        {
            foreach (SPJobDefinitionCollection jobs in JobCollections(farm))
            {
                foreach (SPJobDefinition job in jobs)
                {
                    if (string.Equals(job.Name, name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(job.Title, name, StringComparison.OrdinalIgnoreCase))
                        return job;
                }
            }
            return null;
        }

        private static IEnumerable<SPJobDefinitionCollection> JobCollections(SPFarm farm)
        {
            foreach (SPService service in farm.Services)
                yield return service.JobDefinitions;
            foreach (SPWebApplication application in farm.WebApplications)
                yield return application.JobDefinitions;
        }
    }
}
