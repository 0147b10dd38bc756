/*
 * Report manager whose GetDeepLevel fixes the relationship depth at one level.
 */
namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule {
    public class SingleScopeRelationshipReportManager : BaseScopeRelationshipReportManager {
        protected override int GetDeepLevel() {
            return 1;
        }
    }
}
