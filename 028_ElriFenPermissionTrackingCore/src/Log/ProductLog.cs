/*
 * Writes a message to a trace log. On every write, the severity is looked up from the feature ID
 * and the trace instance from the category, both set through the properties.
 */
using System;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.DependencyInjection;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Logging;

namespace ElriFen.PermissionTracking.Core.Log
{
    public class ProductLog : ILog
    {
        public string FeatureId { private get; set; }

        public string LogCategory { private get; set; }

        public void Write(string message)
        {
            // FeatureId must hold a GUID string; a null or malformed value throws before anything
            // is written.
            var productLogConfigurationKey = FeatureUtility.GetProductLogConfigurationKey(new System.Guid(this.FeatureId));
            var traceSeverity = TraceProvider.GetDefaultTraceSeverity(productLogConfigurationKey);
            var instance = TraceUtility.GetInstance(LogCategory, traceSeverity);
            instance.WriteTrace(message);
        }
    }
}
