/*
 * Abstract visitor that fills a report table with one Visite overload per node type. ReportData is
 * created once, in the base constructor, by calling the subclass's CreateReportTable. That
 * override therefore runs before any subclass constructor body, and must not rely on fields set
 * there.
 */
using System.Data;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    /// <summary>
    ///表示层次结构中受保护的对象的访客接口
    /// <remarks>
    /// 复杂对象装配和实体结构访客模式
    /// </remarks>
    /// </summary>
    abstract class BaseSecurableObjectVisitor : ISecurableObjectVisitor
    {
        public DataTable ReportData
        {
            get;
            private set;
        }

        protected BaseSecurableObjectVisitor()
        {
            this.ReportData = CreateReportTable();
        }

        public abstract void Visite(WebSecurableObject webSecurableObject);

        public abstract void Visite(ListSecurableObject listSecurableObject);

        public abstract void Visite(ItemSecurableObject itemSecurableObject);

        protected abstract DataTable CreateReportTable();
    }
}
