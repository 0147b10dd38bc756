/*
 * Visitor over the securable-object tree, with one Visite overload for each node kind (web, list,
 * folder and item), so each kind gets its own handling.
 */
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    interface ISecurableObjectVisitor
    {
        void Visite(WebSecurableObject webSecurableObject);
        void Visite(ListSecurableObject listSecurableObject);
        void Visite(FolderSecurableObject folderSecurableObject);
        void Visite(ItemSecurableObject itemSecurableObject);
    }
}
