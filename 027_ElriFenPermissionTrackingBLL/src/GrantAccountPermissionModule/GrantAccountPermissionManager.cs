/*
 * Grants permissions to a set of principals across many selected items and records the run under
 * one operation log entry. The caller supplies the items as a JSON array. Each object in it is
 * adapted into an item row and sent through a newly generated grant handler chain, together with
 * the principals, permission levels, group profiles and grant type. In batch mode, inheritance is
 * changed for all items before any grant. The HasGrantUserToGroup flag is carried from each item's
 * context into the next item's context. The method returns the id of the saved operation log.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using ElriFen.Core.Aop.DependencyInjection;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.ItemRowAdapterModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.SharePoint.Aop.AopProxy;
using ElriFen.SharePoint.Aop.WrapAttribute;
using GrantType = ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule.GrantType;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class GrantAccountPermissionManager : IGrantAccountPermissionManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GrantAccountPermissionManager"/> class.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="changeInheritanceManager">The change inheritance manager.</param>
        public GrantAccountPermissionManager(ILog log, IChangeInheritanceManager changeInheritanceManager)
        {      
            // Lifts the serializer's default length limit to int.MaxValue and allows nesting up to
            // 100 levels, so large selections of items deserialize instead of failing on size.
            JavaScriptSerializer = new JavaScriptSerializer
                                           {
                                              MaxJsonLength = int.MaxValue, RecursionLimit = 100
                                           };
            // The injected log is handed to AopProxyWrapper rather than kept on this instance.
            AopProxyWrapper.Log = log;
            ChangeInheritanceManager = changeInheritanceManager;
   
        }

        private JavaScriptSerializer JavaScriptSerializer { get; set; }

        private IChangeInheritanceManager ChangeInheritanceManager { get; set; }

        #region IGrantAccountPermissionManager Members

        /// <summary>
        /// Grants the account permission.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="grantType">Type of the grant.</param>
        /// <param name="grantPrincipals">The grant principals.</param>
        /// <param name="permissionLevelInfos">The permission level infos.</param>
        /// <param name="groupProfiles">The group profiles.</param>
        /// <param name="sid">The sid.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"/>
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public string GrantAccountPermission(string items, GrantType grantType,
                                             List<PrincipalProfile> grantPrincipals,
                                             List<PermissionLevelInfo> permissionLevelInfos,
                                             List<GroupProfile> groupProfiles, string sid)
        {
            var returnValue = string.Empty;
            // The sid must resolve to a user profile, because its Name becomes the log's Operator.
            // An unknown sid throws ArgumentException with the sid as its message.
            var userProfile = UserProfile.GetUserProfileBySid(sid);
            if (userProfile == null)
            {
                throw new ArgumentException(sid);
            }

            // With the JavaScriptSerializer, each JSON object inside the array deserializes to a
            // Dictionary<string, object>. Any other array element fails the cast below and is
            // skipped.
            var itemList = JavaScriptSerializer.Deserialize<List<object>>(items);

            // For batch grants, all items are processed by ChangeInheritanceManager in one call,
            // with true as its flag, before any grant is made.
            if (GrantType.Batch == grantType)
            {
                ChangeInheritanceManager.ChangeInheritance(itemList, true, sid);
            }

            // The log is saved once, before the loop, so that every item's context shares this
            // entry and its Id. Created is stamped in UTC.
            var operationLogInfo = new OperationLogInfo
                                       {
                                           Created = DateTime.UtcNow,
                                           OperationLogType = OperationLogType.Operation,
                                           Operator = userProfile.Name,
                                           ActionName = DomainResource.Log_GrantPermission_ActionName
                                       };

            operationLogInfo.Save();

            var hasGrantUserToGroup = false;
            foreach (var obj in itemList)
            {
                var itemRowDictionary = obj as Dictionary<string, object>;

                if (itemRowDictionary != null)
                {
                    var itemRowAdapter = new ItemRowAdapter(itemRowDictionary);

                    var grantAccountPermissionContext = new GrantAccountPermissionContext(itemRowAdapter.ItemRow,
                                                                                          itemRowAdapter.ItemType,
                                                                                          grantPrincipals,
                                                                                          grantType, groupProfiles,
                                                                                          permissionLevelInfos,
                                                                                          operationLogInfo);

                    // The flag starts false and is copied forward from each item's context. For
                    // example, if the first of two items sets it to true, the second item's
                    // context starts with true.
                    grantAccountPermissionContext.HasGrantUserToGroup = hasGrantUserToGroup;

                    // A new handler chain is generated for each item. An exception for one item is
                    // swallowed, so the remaining items are still processed, and the flag value on
                    // that context is still carried forward.
                    try
                    {
                        GrantAccountPermissionHandlerGenerator.GenerateGrantAccountPermissionHandler().
                            HandleRequest(grantAccountPermissionContext);
                    }
                    catch
                    {
                    }

                    hasGrantUserToGroup = grantAccountPermissionContext.HasGrantUserToGroup;


                }


            }

            // The caller gets the operation log's Id. It does not get a per-item status.
            returnValue = operationLogInfo.Id.ToString();

            return returnValue;
        }

        #endregion
    }
}
