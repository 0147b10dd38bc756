/*
 * When a site-collection feature is activated, activates a fixed set of companion features on the
 * same site collection; when it is deactivating, removes whichever of those are currently active.
 * Both handlers get the ids from featureGuids, which holds them as strings. Activation logs and
 * skips each feature that fails, so one failure does not stop the others. Deactivation has no
 * per-feature handling, so its first failure ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using ElriFen.ListManagement.Core;

namespace ElriFen.ListManagement.Basic
{
    /// <summary>
    /// Feature activation and deactivation of the list management features.
    /// </summary>
    public class DeactivateFeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Ids of the features that are activated and deactivated together with this feature.
        /// </summary>
        public List<string> featureGuids
        {
            // Builds a new list on every read, so the deactivation loop builds it again for each
            // active feature it checks.
            get
            {
                try
                {
                    // return a List only containing the SPFeature keys.
                    return new List<string>
                    {"136bda4d-b10d-4502-b72c-dd586155b12b",
                     "128251ef-9d8e-41fa-819d-ef15208a84b3",
                     "6928b71f-528d-4e78-b922-00d1eba8da29",
                     "b0b6e406-b1d0-43bf-be59-da85062a5fa8",
                     "9ab91faa-d349-4747-a565-d240e0763de6",
                     "d688a31d-c5f9-4bd6-bc62-74a039c98d4a",
                     "078d71c7-032f-4626-9976-ef885c64ff42"
                    };
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// Feature activation
        /// </summary>
        /// <param name="properties"></param>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            base.FeatureActivated(properties);
            SPSite site = properties.Feature.Parent as SPSite;
            // Parent is an SPSite only when this feature is scoped to a site collection; for any
            // other scope both handlers do nothing.
            if (site != null)
            {
                foreach (var featureGuid in featureGuids)
                {
                    try
                    {
                        Guid guid = new Guid(featureGuid);
                        // The second argument forces activation.
                        site.Features.Add(guid, true);
                    }
                    catch (Exception ex)
                    {
                        // Catching inside the loop lets the remaining features still be activated
                        // after one fails.
                        Logger.Log(ex);
                    }

                }
            }
        }


        /// <summary>
        /// Feature deactivation
        /// </summary>
        /// <param name="properties"></param>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            base.FeatureDeactivating(properties);
            SPSite site = properties.Feature.Parent as SPSite;
            if (site != null)
            {
                // ToList copies the collection first, because removing features from the live
                // collection while enumerating it would break the enumeration.
                foreach (var feature in site.Features.Cast<SPFeature>().ToList())
                {
                    // DefinitionId.ToString() yields the lowercase hyphenated form, which matches
                    // the entries as written; an entry written in another case or format would
                    // never match.
                    if (featureGuids.Contains(feature.DefinitionId.ToString()))
                    {
                        site.Features.Remove(feature.DefinitionId, true);
                    }
                }
            }
        }
    }
}
