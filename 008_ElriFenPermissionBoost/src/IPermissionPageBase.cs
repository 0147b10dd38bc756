/*
 * A permission settings page implements this contract. It exposes the target list, form name and
 * kind of permission setting, and offers submit, cancel and redirect actions to the code that
 * drives it.
 */
namespace ElriFen.PermissionBoost
{
    using Microsoft.SharePoint;

    public interface IPermissionPageBase
    {
        void Redirect(string redirectUrl);

        /// <summary>
        /// 取消
        /// </summary>
        void Cancel();

        string FormName { get; }

        SPList List { get; }

        /// <summary>
        /// 权限设置类型
        /// </summary>
        PermissionSettingType PermissionSettingType { get; }

        /// <summary>
        /// 提交
        /// </summary>
        void Submit();
    }
}
