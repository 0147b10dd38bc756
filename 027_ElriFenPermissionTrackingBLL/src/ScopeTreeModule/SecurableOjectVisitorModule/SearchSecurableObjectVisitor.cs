using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using System.Data;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    /// <summary>
    /// 搜索安全对象访问者
    /// </summary>
    internal abstract class SearchSecurableObjectVisitor : ISearchSecurableObjectVisitor
    {
        /// <summary>
        /// 访问web站点
        /// </summary>
        /// <param name="webSecurableObject"></param>
        public abstract void Visite(WebSecurableObject webSecurableObject);

        /// <summary>
        /// 访问列表
        /// </summary>
        /// <param name="listSecurableObject"></param>
        public abstract void Visite(ListSecurableObject listSecurableObject);

        /// <summary>
        /// 访问文件夹
        /// </summary>
        /// <param name="folderSecurableObject"></param>
        public abstract void Visite(FolderSecurableObject folderSecurableObject);

        /// <summary>
        /// 访问列表项
        /// </summary>
        /// <param name="itemSecurableObject"></param>
        public abstract void Visite(ItemSecurableObject itemSecurableObject);

        /// <summary>
        /// 创建报告列表
        /// </summary>
        /// <returns></returns>
        protected abstract DataTable CreateReportTable();

        /// <summary>
        /// 报告数据
        /// </summary>
        public DataTable ReportData
        {
            // Each visit is expected to add rows to this one table, which the report call returns.
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected SearchSecurableObjectVisitor()
        {
            // CreateReportTable is called from the base constructor, before any subclass
            // constructor has run, so an override must not rely on fields the subclass sets
            // itself.
            ReportData = CreateReportTable();
        }
    }
}
