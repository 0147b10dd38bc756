/*
 * Serializable record of one library template: its numeric ID, its name, whether it is enabled and
 * a flag marking it as a custom template.
 */
using System;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    [Serializable]
    public class LibraryTemplate
    {
        public int ID
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public bool IsCustomTemplate
        {
            get;
            set;
        }
    }
}
