/*
 * One permission row: principal id and name, type text, a SharePoint-group flag and permission
 * text.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.PermissionSetModule
{
	public class PermissionSet
    {
        public int PrincipleId { get; set; }
        public string PricipleName { get; set; }
        public string Type { get; set; }
        public bool IsSPGroup { get; set; }
        public string Permission { get; set; }
    }
}
