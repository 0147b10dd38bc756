/*
 * Visitor that also exposes what it gathered as a DataTable.
 */
using System.Data;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    interface ISearchSecurableObjectVisitor:ISecurableObjectVisitor
    {
        DataTable ReportData { get; }
    }
}
