/*
 * Report manager with a tree depth level of 2; all report building is inherited from
 * BaseScopeRelationshipReportManager.
 */
namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    /// <summary>
    /// 二级可授权范围授权关系报告
    /// </summary>
    public class TwoScopeRelationshipReportManager : BaseScopeRelationshipReportManager
    {
        /// <summary>
        /// 获取深度级
        /// </summary>
        /// <returns></returns>
        protected override int GetDeepLevel()
        {
            return 2;
        }
    }
}
