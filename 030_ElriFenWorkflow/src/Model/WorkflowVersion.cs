/*
 * Holds an integer workflow version, starting at 1 unless given, and renders it as text.
 */
using System;

namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class WorkflowVersion
    {
        private  String stringFormat = "V{0}.0";
        
        public WorkflowVersion()
        {
            this.Version = 1;
        }

        public WorkflowVersion(int version)
        {
            this.Version = version;
        }

        public override String ToString()
        {
            // The version is put into "V{0}.0", so version 3 gives "V3.0" and the default gives
            // "V1.0".
            return String.Format(stringFormat, this.Version);
        }
        public int Version {get;set;}
    }
}
