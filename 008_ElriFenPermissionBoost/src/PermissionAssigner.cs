/*
 * Static pass-through helpers that forward permission assignment and per-field read and edit
 * checks to a PermissionSetting instance. They hold no state of their own, so each result is
 * whatever the given setting computes.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// 权限分配类的辅助类
    /// </summary>
    public class PermissionAssigner
    {
        /// <summary>
        /// 为选中的项目分配权限
        /// </summary>
        /// <param name="item">权限应用的条目<see cref="Microsoft.SharePoint.SPListItem"/>对象</param>
        public static void AssignPermissionToItem(SPListItem item, PermissionSetting permissionSetting)
        {
            // Throws if permissionSetting is null; the form's loop catches and skips such failures
            // per item.
            permissionSetting.AssignPermissionToItem(item);
        }

        /// <summary>
        /// 判断域是否可读
        /// </summary>
        /// <param name="item">域所在的条目</param>
        /// <param name="fieldName">域的InternalName</param>
        /// <param name="user">域所在的用户</param>
        /// <returns>当前域可读时返回true,否则返回false</returns>
        public static bool CanReadFieldInForm(PermissionSetting permissionSetting, SPListItem item, 
            string fieldName, SPUser user, SPControlMode controlMode)
        {
            // The setting comes first here but second in CanEditFieldInForm, so callers must match
            // each signature.
            return permissionSetting.CanReadField(item, fieldName, user, controlMode);
        }

        /// <summary>
        /// 判断域是否可写
        /// </summary>
        public static bool CanEditFieldInForm(SPListItem item, 
            PermissionSetting permissionSetting, string fieldName, SPUser user, SPControlMode controlMode)
        {
            // Takes the item before the setting, unlike CanReadFieldInForm; otherwise it forwards
            // the same arguments.
            return permissionSetting.CanEditField(item, fieldName, user, controlMode);
        }
    }
}
