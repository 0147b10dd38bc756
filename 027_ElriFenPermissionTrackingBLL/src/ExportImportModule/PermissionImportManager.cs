/*
 * Imports permissions from a file of Base64-encoded UTF-8 text that deserializes into a
 * ScopePermissionPersistance, and lists that file's ACLs for display. An import resolves the
 * caller from a SID, changes inheritance on the selected items and saves an operation log. It then
 * hands each selected item to the import handler chain in Repace or Append mode, logs each item's
 * failure and returns the log's id. Selected items arrive as a JSON array and are read with the
 * serializer built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.Core.Xml;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.ExportImportModule.Import;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionSetModule;
using ElriFen.PermissionTracking.SystemInterface.SharePointObjectModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.SharePoint.Utilities;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule
{
    public class PermissionImportManager : IPermissionImportManager
    {
        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        private IChangeInheritanceManager ChangeInheritanceManager { get; set; }

        public PermissionImportManager(IChangeInheritanceManager changeInheritanceManager)
            : base()
        {
            // MaxJsonLength is raised to Int32.MaxValue so that large selections are not rejected
            // by the serializer's default length limit.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue, RecursionLimit = 100 };

            ChangeInheritanceManager = changeInheritanceManager;
        }

        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        public string ImportPermissionSets(string filePath, bool isRepace, string items, string sid)
        {
            var userProfile = UserProfile.GetUserProfileBySid(sid);
            if (userProfile == null)
            {
                // An unknown SID stops the import before any inheritance change or log is made.
                throw new ArgumentException(sid);
            }

            var importType = isRepace ? ImportType.Repace : ImportType.Append;
            var selectItems = JavaScriptSerializer.Deserialize<List<object>>(items);

            // Inheritance is changed for every selected item, with true, before the file is read.
            // This means it happens even if the file later turns out to belong to another site.
            ChangeInheritanceManager.ChangeInheritance(selectItems, true, sid);

            var operationLogInfo = new OperationLogInfo
            {
                OperationLogType = OperationLogType.ImportPermission,
                Operator = userProfile.Name,
                Created = DateTime.UtcNow,
                ActionName = DomainResource.Log_ImportPermission_ActionName
            };
            // The log is saved before any item is processed, so failure details can refer to it
            // and its Id can be returned.
            operationLogInfo.Save();

            ScopePermissionPersistance scopePermissionPersistance;
            using (var textReader = new StreamReader(filePath, Encoding.UTF8))
            {
                // The whole file is read as one Base64 string, decoded to bytes, turned into UTF-8
                // text and then deserialized.
                scopePermissionPersistance = Encoding.UTF8.GetString(Convert.FromBase64String(textReader.ReadToEnd())).Deserialize<ScopePermissionPersistance>();
            }

            foreach (var item in selectItems)
            {
                // Entries that are not JSON objects do not come back as dictionaries and are
                // skipped silently.
                var dictionaryItem = item as Dictionary<string, object>;
                if (dictionaryItem != null)
                {
                    var siteId = new Guid(dictionaryItem["SiteId"].ToString());
                    // Each item must be in the site the file describes. The first mismatch returns
                    // an empty string at once, so items already imported stay changed and the
                    // remaining items are left untouched.
                    if (siteId != scopePermissionPersistance.SiteId)
                    {
                        return string.Empty;
                    }

                    var itemRowAdapter = new ItemRowAdapter(dictionaryItem);
                    var importPermissionSetHandlerContext = new ImportPermissionSetHandlerContext(scopePermissionPersistance, importType, itemRowAdapter.ItemRow, itemRowAdapter.ItemType, operationLogInfo);
                    var importPermissionSetHandler = ImportPermissionSetHandlerChainGenerator.GenerateImportPermissionSetHandler();

                    try
                    {
                        importPermissionSetHandler.HandleRequest(importPermissionSetHandlerContext);
                    }
                    catch (Exception ex)
                    {
                        // The item's failure is logged (once: a handler logs the failed lookups it
                        // throws for) and the other items are still imported.
                        if (operationLogInfo.OperationLogDetailInfos == null || !operationLogInfo.OperationLogDetailInfos.Any(detail => detail.Message == ex.Message))
                        {
                            // The item's Title is used as the scope name when present; otherwise
                            // the detail is saved with a null scope.
                            new PermissionOperationLogDetailInfo
                            {
                                ScopeName = dictionaryItem.ContainsKey("Title") ? dictionaryItem["Title"] as string : null,
                                ResultType = OperationResultType.Failure,
                                Message = ex.Message,
                                OperationLogInfo = operationLogInfo
                            }.Save();
                        }
                    }
                }
            }

            // An item failure never ends the loop, so this id is returned whenever every item's
            // site matched.
            return operationLogInfo.Id.ToString();
        }

        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [ElevatePrivilege]
        public List<PermissionSet> GetPermissionSets(string filePath)
        {
            // An empty list is returned when the file deserializes to null.
            var results = new List<PermissionSet>();

            ScopePermissionPersistance scopePermissionPersistance;
            using (var textReader = new StreamReader(filePath, Encoding.UTF8))
            {
                scopePermissionPersistance = Encoding.UTF8.GetString(Convert.FromBase64String(textReader.ReadToEnd())).Deserialize<ScopePermissionPersistance>();
            }

            if (scopePermissionPersistance != null)
            {
                foreach (var aclPersistance in scopePermissionPersistance.ACLs)
                {
                    var stringBuilder = new StringBuilder();
                    foreach (var permissionLevelPersistance in aclPersistance.PermissionLevels)
                    {
                        // Names are joined as "Name, ". For levels Read and Contribute this builds
                        // "Read, Contribute, ", which Trim and then TrimEnd(',') turn into "Read,
                        // Contribute".
                        stringBuilder.AppendFormat("{0}, ", permissionLevelPersistance.Name);
                    }

                    // A user type outside the three handled cases leaves Type as an empty string.
                    var type = string.Empty;
                    switch (aclPersistance.UserToken.Type)
                    {
                        case UserType.User:
                            type = DomainResource.PricipleUserType_User;
                            break;
                        case UserType.SharePointGroup:
                            type = DomainResource.PricipleUserType_SharePointGroup;
                            break;
                        case UserType.DomainGroup:
                            type = DomainResource.PricipleUserType_DomainGroup;
                            break;
                    }

                    results.Add(new PermissionSet
                                    {
                                        PricipleName = aclPersistance.UserToken.LoginName,
                                        Type = type,
                                        Permission = stringBuilder.ToString().Trim().TrimEnd(',')
                                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Collects only the items that carry HasUniquePermission set to false and changes
        /// inheritance for those alone. Items without that key are left out.
        /// </summary>
        private void ChangeSelectItemsInheritance(List<object> selectItems, string sid)
        {
            var insideSelectItems = new List<object>();
            foreach (var item in selectItems)
            {
                var dictionaryItem = item as Dictionary<string, object>;
                if (dictionaryItem.ContainsKey("HasUniquePermission") && !Convert.ToBoolean(dictionaryItem["HasUniquePermission"]))
                {
                    insideSelectItems.Add(item);
                }
            }

            if (insideSelectItems != null && insideSelectItems.Count > 0)
            {
                ChangeInheritanceManager.ChangeInheritance(insideSelectItems, true, sid);
            }
        }
    }
}
