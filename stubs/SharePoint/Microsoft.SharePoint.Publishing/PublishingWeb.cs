// Stand-in for SharePoint Server's Microsoft.SharePoint.Publishing.PublishingWeb: the member part 009 (Calendar Rollup) calls.
using System;

namespace Microsoft.SharePoint.Publishing
{
    public class PublishingWeb
    {
        /// <summary>The SharePoint Server Publishing web feature.</summary>
        private static readonly Guid PublishingWebFeatureId = new Guid("94c94ca6-b32f-4da9-a9e3-1f3d343d7ecb");

        /// <summary>True when the web has the Publishing feature activated.</summary>
        public static bool IsPublishingWeb(SPWeb web)
        {
            if (web == null)
                throw new ArgumentNullException("web");
            return web.Features[PublishingWebFeatureId] != null;
        }
    }
}
