/*
 * Carries the exported items JSON, fixed at construction, along with a scope name that callers may
 * set later.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
     class PermissionSetHandlerContext
     {
         public string ItemsJson { get; private set;}
         public string ScopeName { get; set; }

         public PermissionSetHandlerContext(string itemsJson)
         {
             this.ItemsJson = itemsJson;
         }
     }
}
