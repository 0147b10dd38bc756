/*
 * Permission level with an id, a display name, a hidden flag and a mutable checked flag. The
 * shorter constructors chain to the full one and pass false for any missing flag, so new
 * PermissionLevelInfo(3, "Read") gives IsHidden false and IsChecked false. Only IsChecked can
 * change after construction.
 */
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;

namespace ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule
{
    public class PermissionLevelInfo
    {
        public PermissionLevelInfo(int id, string displayName)
            : this(id, displayName, false, false)
        {

        }

        public PermissionLevelInfo(int id, string displayName, bool hidden)
            : this(id, displayName, hidden, false)
        {
        }

        public PermissionLevelInfo(int id, string displayName, bool hidden, bool isChecked)
        {
            Id = id;
            DisplayName = displayName;
            IsHidden = hidden;

            IsChecked = isChecked;
        }

        public int Id { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsHidden { get; private set; }

        public bool IsChecked { get; set; }
    }
}
