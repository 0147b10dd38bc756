// Stand-in for Microsoft.SharePoint.Administration.SPService, which no registry serves: a farm service
// (<Service Id Name TypeName> under the farm's <Services>) with its timer jobs and the jobs running now.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPService : SPPersistedObject
    {
        protected SPService() { }

        protected SPService(string name, SPFarm farm) : base(name, null) { }

        internal override XElement Container { get { return SecurityXml.Child(SPFarm.Local.Xml, "Services"); } }

        internal override string ElementName { get { return "Service"; } }

        public override void Update()
        {
            SecurityXml.Set(EnsureXml(), "TypeName", GetType().FullName + ", " + GetType().Assembly.GetName().Name);
            base.Update();
        }

        public SPJobDefinitionCollection JobDefinitions { get { return new SPJobDefinitionCollection(EnsureXml(), null, this); } }

        public SPRunningJobCollection RunningJobs
        {
            get
            {
                var ids = new HashSet<System.Guid>(JobDefinitions.Select(j => j.Id));
                return new SPRunningJobCollection(SPRunningJobCollection.Running.Where(r => ids.Contains(r.JobDefinitionId)));
            }
        }
    }
}
