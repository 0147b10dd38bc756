/*
 * Visitor contract for securable-object nodes, with one Visite overload per node kind, each adding
 * rows to the ReportData table it exposes.
 */
using System.Data;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    interface ISecurableObjectVisitor
    {
        DataTable ReportData { get; }

        void Visite(WebSecurableObject webSecurableObject);

        void Visite(ListSecurableObject listSecurableObject);

        void Visite(ItemSecurableObject itemSecurableObject);
    }
}
