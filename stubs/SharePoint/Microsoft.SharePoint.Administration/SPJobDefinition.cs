// Stand-in for Microsoft.SharePoint.Administration.SPJobDefinition, which no registry serves: a timer job kept as a
// record (<JobDefinition Id Name Title Type LockType Server Schedule IsDisabled LastRunTime> under the
// <JobDefinitions> of its web application, service or the farm) and run when asked (RunNow).
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPJobDefinition : SPPersistedObject
    {
        SPWebApplication webApplication;
        SPService service;

        public SPJobDefinition() { }

        public SPJobDefinition(string name, SPWebApplication webApplication, SPServer server, SPJobLockType lockType)
        {
            this.webApplication = webApplication;
            Initialize(name, server, lockType);
        }

        public SPJobDefinition(string name, SPService service, SPServer server, SPJobLockType lockType)
        {
            this.service = service;
            Initialize(name, server, lockType);
        }

        void Initialize(string name, SPServer server, SPJobLockType lockType)
        {
            Name = name;
            SecurityXml.Set(EnsureXml(), "LockType", lockType.ToString());
            if (server != null) SecurityXml.Set(Xml, "Server", server.Name);
        }

        internal void Bind(XElement xml, SPWebApplication webApp, SPService owner)
        {
            Xml = xml;
            webApplication = webApp;
            service = owner;
        }

        internal override XElement Container
        {
            get
            {
                XElement owner = webApplication != null ? webApplication.Xml : service != null ? service.EnsureXml() : SPFarm.Local.Xml;
                return SecurityXml.Child(owner, "JobDefinitions");
            }
        }

        internal override string ElementName { get { return "JobDefinition"; } }

        public string Title
        {
            get { return SecurityXml.Get(EnsureXml(), "Title", Name); }
            set { SecurityXml.Set(EnsureXml(), "Title", value); }
        }

        public override string DisplayName { get { return Title; } }

        public SPSchedule Schedule
        {
            get { return SPSchedule.FromString(SecurityXml.Get(EnsureXml(), "Schedule")); }
            set { SecurityXml.Set(EnsureXml(), "Schedule", value == null ? null : value.ToString()); }
        }

        public bool IsDisabled
        {
            get { return SecurityXml.GetBool(EnsureXml(), "IsDisabled"); }
            set { SecurityXml.Set(EnsureXml(), "IsDisabled", value); }
        }

        internal SPJobLockType LockType { get { return SecurityXml.GetEnum(EnsureXml(), "LockType", SPJobLockType.None); } }

        public SPWebApplication WebApplication { get { return webApplication; } }

        public override void Update()
        {
            Type type = GetType();
            SecurityXml.Set(EnsureXml(), "Type", type.FullName + ", " + type.Assembly.GetName().Name);
            base.Update();
        }

        /// <summary>The recorded class name when that class could not be loaded (the record is still listed and can be deleted).</summary>
        internal string UnloadedType { get; set; }

        /// <summary>The job's work; a job class overrides it.</summary>
        public virtual void Execute(Guid targetInstanceId) { }

        /// <summary>
        /// Runs the job now, in this thread: once per content database of its web application for a content-database
        /// lock, else once; records the run time.
        /// </summary>
        public void RunNow()
        {
            if (UnloadedType != null) throw new SPException(string.Format("The timer job class '{0}' could not be loaded.", UnloadedType));
            var running = new SPRunningJob(this);
            lock (SPRunningJobCollection.Running) SPRunningJobCollection.Running.Add(running);
            try
            {
                if (LockType == SPJobLockType.ContentDatabase && webApplication != null)
                {
                    foreach (SPContentDatabase database in SPContentDatabase.Of(webApplication))
                        Execute(database.Id);
                }
                else
                {
                    Execute(Guid.Empty);
                }
            }
            finally
            {
                lock (SPRunningJobCollection.Running) SPRunningJobCollection.Running.Remove(running);
            }
            SecurityXml.Set(EnsureXml(), "LastRunTime", DateTime.UtcNow);
            if (Xml.Parent != null) SecurityXml.Save();
        }
    }
}
