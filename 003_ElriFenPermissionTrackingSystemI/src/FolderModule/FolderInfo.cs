/*
 * Carries a folder's name and Guid id; IFolderManager returns lists of these.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.FolderModule
{
    public class FolderInfo
    {
        public string Name
        {
            get;
            set;
        }

        public Guid Id
        {
            get;
            set;
        }
    }
}
