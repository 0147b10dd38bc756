// Stand-in for Microsoft.SharePoint.Administration.SPRunningJob and SPRunningJobCollection, which no registry
// serves: timer jobs being run now (by SPJobDefinition.RunNow) in this process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPRunningJob
    {
        internal SPRunningJob(SPJobDefinition job)
        {
            JobDefinitionId = job.Id;
            JobDefinitionTitle = job.Title;
        }

        /// <summary>
        /// JobDefinitionId is internal here, while SharePoint's SPRunningJob exposes it publicly.
        /// </summary>
        internal Guid JobDefinitionId { get; }

        public string JobDefinitionTitle { get; }
    }

    public partial class SPRunningJobCollection : IEnumerable<SPRunningJob>
    {
        internal static readonly List<SPRunningJob> Running = new List<SPRunningJob>();

        readonly List<SPRunningJob> items;

        internal SPRunningJobCollection(IEnumerable<SPRunningJob> jobs)
        {
            lock (Running) items = jobs.ToList();
        }

        public IEnumerator<SPRunningJob> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
