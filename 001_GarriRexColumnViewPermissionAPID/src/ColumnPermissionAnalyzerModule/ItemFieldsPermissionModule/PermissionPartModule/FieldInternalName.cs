/*
 * Pairs a field's internal name with a flag marking whether that field is a lookup.
 */
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class FieldInternalName
    {
        public string InternalName { get; set; }
        
        public bool IsLookup { get; set; }
    }
}
